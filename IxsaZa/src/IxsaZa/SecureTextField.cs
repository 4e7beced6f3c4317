using System;
using AppKit;
using Foundation;

namespace IxsaZa
{
	/// <summary>
	/// Password variant; it reuses TextField behavior but uses its own native class, so no key-down
	/// monitor is installed and KeyDown is not raised.
	/// </summary>
	public class SecureTextField: TextField
	{
		private class NSSecureTextFieldEx : NSSecureTextField
		{
			private readonly WeakReference<SecureTextField> owner;

			public NSSecureTextFieldEx(CoreGraphics.CGRect frameRect, SecureTextField textField) : base(frameRect)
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
			/// Focus loss is reported when editing ends, as in the plain field: the field resigns
			/// first responder to its field editor as soon as it takes focus.
			/// </summary>
			public override void DidEndEditing(NSNotification notification)
			{
				base.DidEndEditing(notification);
				SecureTextField textField;
				if (owner.TryGetTarget(out textField))
				{
					textField.OnLostFocus();
				}
			}
		}

		public SecureTextField(float x, float y, float width, float height)
		{
			// Assigning Handle after the base internal constructor is what makes this a secure
			// field.
			Handle = new NSSecureTextFieldEx(new CoreGraphics.CGRect(x, y, width, height), this)
			{
				BezelStyle = NSTextFieldBezelStyle.Square
			};
			((NSSecureTextField)Handle).Changed += OnTextChanged;
		}
	}
}
