using System;
using AppKit;

namespace IxsaZa
{
	/// <summary>
	/// Password variant; it reuses TextField behavior but uses its own native class, so no key-down
	/// monitor is installed and KeyDown is not raised.
	/// </summary>
	public class SecureTextField: TextField
	{
		private class NSTextFieldEx : NSSecureTextField
		{
			private readonly WeakReference<SecureTextField> owner;

			public NSTextFieldEx(CoreGraphics.CGRect frameRect, SecureTextField textField) : base(frameRect)
			{
				owner = new WeakReference<SecureTextField>(textField);
			}

			public override bool BecomeFirstResponder()
			{
				SecureTextField textField;
				if (owner.TryGetTarget(out textField))
				{
					textField.OnGotFocus();
				}
				return base.BecomeFirstResponder();
			}

			/// <summary>
			/// Focus loss is reported on resigning first responder here, unlike the plain field
			/// which reports it when editing ends.
			/// </summary>
			public override bool ResignFirstResponder()
			{
				SecureTextField textField;
				if (owner.TryGetTarget(out textField))
				{
					textField.OnLostFocus();
				}
				return base.ResignFirstResponder();
			}
		}

		public SecureTextField(float x, float y, float width, float height)
		{
			// Assigning Handle after the base internal constructor is what makes this a secure
			// field.
			Handle = new NSTextFieldEx(new CoreGraphics.CGRect(x, y, width, height), this)
			{
				BezelStyle = NSTextFieldBezelStyle.Square
			};
			((NSSecureTextField)Handle).Changed += OnTextChanged;
		}
	}
}
