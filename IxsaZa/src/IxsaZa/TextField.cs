/*
 * Wraps an NSTextField subclass that reports focus gain, focus loss and key events back to the
 * wrapper through a weak reference. Key-down events are caught by a local event monitor that
 * exists only while the field has focus and KeyDown has a handler. Deactivate and Activate remove
 * that monitor and put it back. Edits by the user arrive through the native Changed event and
 * raise TextChanged with invokedByUser true. Setting Text or SelectedText from code raises it with
 * false. MaximumLength works by attaching a formatter to the native field.
 */
using System;
using AppKit;
using Valsatia.Arguments;
using Foundation;
using ObjCRuntime;
using Drawing = Valsatia.Drawing;

namespace IxsaZa
{
	public class TextField: Control
	{
		/// <summary>
		/// hasFocus is true from BecomeFirstResponder until DidEndEditing, and watcher holds the
		/// token of the installed key monitor so it can be removed.
		/// </summary>
		private class NSTextFieldEx : NSTextField
		{
			private readonly WeakReference<TextField> owner;
			private NSObject watcher;
			private bool hasFocus;

			public NSTextFieldEx(CoreGraphics.CGRect frameRect, TextField textField) : base(frameRect)
			{
				owner = new WeakReference<TextField>(textField);
			}

			private NSEvent KeyFilter(NSEvent theEvent)
			{
				TextField textField;
				// Returning null from a local monitor drops the event, so a key that a KeyDown
				// handler marks Handled never reaches the field.
				if (owner.TryGetTarget(out textField) && textField.OnKeyDown(theEvent.KeyCode, theEvent.Characters, theEvent.CharactersIgnoringModifiers, (KeyModifierFlags)theEvent.ModifierFlags))
				{
					return null;
				}
				return theEvent;
			}

			public override bool BecomeFirstResponder()
			{
				hasFocus = true;
				TextField textField;
				if (owner.TryGetTarget(out textField))
				{
					// The monitor is only installed if KeyDown has a handler when focus arrives. A
					// handler added later takes effect at the next focus or at Activate.
					if (textField.KeyDown != null)
					{
						watcher = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.KeyDown, KeyFilter);
					}
					textField.OnGotFocus();
				}
				return base.BecomeFirstResponder();
			}

			public void Deactivate()
			{
				// hasFocus is left as it is, so a later Activate can install the monitor again for
				// the same focus.
				if (hasFocus && watcher != null)
				{
					NSEvent.RemoveMonitor(watcher);
					watcher = null;
				}
			}

			public void Activate()
			{
				TextField textField;
				// Installs the monitor again only if the field still has focus, none is installed,
				// and KeyDown has a handler.
				if (hasFocus && watcher == null && owner.TryGetTarget(out textField) && textField.KeyDown != null)
				{
					watcher = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.KeyDown, KeyFilter);
				}
			}

			public override void DidEndEditing(NSNotification notification)
			{
				// The monitor is removed before the base call, so keys typed after editing ends
				// are not filtered.
				if (watcher != null)
				{
					NSEvent.RemoveMonitor(watcher);
					watcher = null;
				}

				base.DidEndEditing(notification);
				hasFocus = false;
				TextField textField;
				if (owner.TryGetTarget(out textField))
				{
					textField.OnLostFocus();
				}
			}

			public override void KeyUp(NSEvent theEvent)
			{
				TextField textField;
				// A key-up that the wrapper reports as handled skips the base KeyUp.
				if (owner.TryGetTarget(out textField) && textField.OnKeyUp(theEvent.KeyCode, theEvent.Characters, theEvent.CharactersIgnoringModifiers, (KeyModifierFlags)theEvent.ModifierFlags))
				{
					return;
				}
				base.KeyUp(theEvent);
			}
		}

		public event EventHandler<ActionEventArgs> TextChanged;
		public event EventHandler<KeyEventArgs> KeyUp;
		public event EventHandler<KeyEventArgs> KeyDown;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;

		/// <summary>
		/// Takes no frame and sets no Handle, so a subclass such as SecureTextField can create its
		/// own native field.
		/// </summary>
		internal TextField()
		{
		}

		/// <summary>
		/// Caps length by truncating proposed text; any text is the field's value as it stands.
		/// </summary>
		class LengthFormatter : NSFormatter
		{
			private readonly int maxLength;
			public LengthFormatter(int maxLength)
			{
				this.maxLength = maxLength;
			}

			/// <summary>
			/// When the proposed text is too long, returning false with a shortened newString makes
			/// AppKit show the shortened text: with maxLength 5, typing "abcdef" leaves "abcde".
			/// </summary>
			public override bool IsPartialStringValid(String partialString, out string newString, out NSString error)
			{
				error = new NSString("");
				if (partialString.Length <= maxLength)
				{
					newString = partialString;
					return true;
				}
				newString = partialString.Substring(0, maxLength);
				return false;
			}

			public override bool GetObjectValue(out NSObject obj, string str, out NSString error)
			{
				// The object value is the text itself as an NSString, and StringFor reads that
				// string back.
				obj = new NSString(str);
				error = null;
				return true;
			}

			public override string StringFor(NSObject value)
			{
				return (string)(value as NSString);
			}
		}

		public TextField(float x, float y, float width, float height)
		{
			Handle = new NSTextFieldEx(new CoreGraphics.CGRect(x, y, width, height), this)
			{
				BezelStyle = NSTextFieldBezelStyle.Square
			};
			((NSTextField)Handle).Changed += OnTextChanged;
		}

		internal override void Deactivate()
		{
			base.Deactivate();
			(Handle as NSTextFieldEx)?.Deactivate();
		}

		internal override void Activate()
		{
			base.Activate();
			(Handle as NSTextFieldEx)?.Activate();
		}

		public int SelectionStart
		{
			// The selection comes from the cell's accessibility selected-text range: Location is
			// the start and Length is the count.
			get { return (int)((NSTextField)Handle).Cell.AccessibilitySelectedTextRange.Location; }
		}

		public int SelectionLength
		{
			get { return (int)((NSTextField)Handle).Cell.AccessibilitySelectedTextRange.Length; }
		}

		public string SelectedText
		{
			get { return ((NSTextField)Handle).Cell.AccessibilitySelectedText; }
			set { 
				// The event fires only when the selected text actually changes, and it reports the
				// change as not made by the user.
				if (value != ((NSTextField)Handle).Cell.AccessibilitySelectedText)
				{
					((NSTextField)Handle).Cell.AccessibilitySelectedText = value;
					OnTextChanged(false);
				}
			}
		}

		public void Select(int start, int length)
		{
			((NSTextField)Handle).Cell.AccessibilitySelectedTextRange = new NSRange(start, length);
		}

		public bool Editable
		{
			get { return ((NSTextField)Handle).Editable; }
			set
			{
				((NSTextField)Handle).Editable = value;
				((NSTextField)Handle).Selectable = true;
			}
		}

		private int maximumLength;
		public int MaximumLength
		{
			get { return maximumLength; }
			set {
				// A value of 0 or less removes the formatter, which lifts the limit. The old
				// formatter is disposed before it is replaced.
				if (value != maximumLength)
				{
					((NSTextField)Handle).Formatter?.Dispose();
					((NSTextField)Handle).Formatter = value > 0 ? new LengthFormatter(value) : null;
					maximumLength = value;
				}
			}
		}

		public Drawing.Color TextColor
		{
			get { return new Drawing.Color(((NSTextField)Handle).TextColor.CGColor); }
			set { ((NSTextField)Handle).TextColor = value.AsNSColor; }
		}

		public Drawing.Color BackgroundColor
		{
			get { return new Drawing.Color(((NSTextField)Handle).BackgroundColor.CGColor); }
			set { ((NSTextField)Handle).BackgroundColor = value.AsNSColor; }
		}

		public bool HasBackgroundColor
		{
			get { return ((NSTextField)Handle).DrawsBackground; }
			set { ((NSTextField)Handle).DrawsBackground = value; }
		}

		public bool ShowFocusRing
		{
			get { return ((NSTextField)Handle).FocusRingType != NSFocusRingType.None; }
			set { ((NSTextField)Handle).FocusRingType = value ? NSFocusRingType.Default : NSFocusRingType.None; }
		}

		public bool RoundedFrame
		{
			get { return ((NSTextField)Handle).BezelStyle == NSTextFieldBezelStyle.Rounded; }
			set { ((NSTextField)Handle).BezelStyle = value ? NSTextFieldBezelStyle.Rounded : NSTextFieldBezelStyle.Square; }
		}

		public bool HasFrame
		{
			get { return ((NSTextField)Handle).Bezeled; }
			set { ((NSTextField)Handle).Bezeled = value; }
		}

		protected internal virtual void OnGotFocus()
		{
			if (GotFocus != null)
			{
				GotFocus(this, EventArgs.Empty);
			}
		}

		protected internal virtual void OnLostFocus()
		{
			if (LostFocus != null)
			{
				LostFocus(this, EventArgs.Empty);
			}
		}

		public virtual void SelectAll()
		{
			((NSTextField)Handle).SelectText(Handle);
		}

		/// <summary>
		/// Handler for the native Changed event, which reports edits made by the user;
		/// SecureTextField subscribes it too.
		/// </summary>
		internal void OnTextChanged(object sender, EventArgs e)
		{
			OnTextChanged(true);
		}

		protected virtual bool OnKeyDown(ushort keyCode, string characters, string charactersIgnoringModifiers, KeyModifierFlags modifierFlags)
		{
			// Handled comes back to KeyFilter, where true drops the key.
			KeyEventArgs args = new KeyEventArgs(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
			if (KeyDown != null)
			{
				KeyDown(this, args);
			}
			return args.Handled;
		}

		protected virtual bool OnKeyUp(ushort keyCode, string characters, string charactersIgnoringModifiers, KeyModifierFlags modifierFlags)
		{
			// With no KeyUp handler this returns false, so the native KeyUp runs as usual.
			if (KeyUp == null)
				return false;
			KeyEventArgs args = new KeyEventArgs(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
			if (KeyUp != null)
			{
				KeyUp(this, args);
			}
			return args.Handled;
		}

		protected virtual void OnTextChanged(bool invokedByUser)
		{
			if (TextChanged != null)
			{
				TextChanged(this, new ActionEventArgs(invokedByUser));
			}
		}

		public string Text
		{
			get { return ((NSTextField)Handle).StringValue; }
			set
			{ 
				// Writing the text the field already holds raises no TextChanged.
				if (value != ((NSTextField)Handle).StringValue)
				{
					((NSTextField)Handle).StringValue = value;
					OnTextChanged(false);
				}
			}
		}

		public string Placeholder
		{
			get { return ((NSTextField)Handle).PlaceholderString; }
			set { ((NSTextField)Handle).PlaceholderString = value; }
		}

		public string Tooltip
		{
			get { return ((NSTextField)Handle).ToolTip; }
			set { ((NSTextField)Handle).ToolTip = value; }
		}

		public bool Enabled
		{
			get { return ((NSTextField)Handle).Enabled; }
			set { ((NSTextField)Handle).Enabled = value; }
		}

		public override void Dispose()
		{
			((NSTextField)Handle).Changed -= OnTextChanged;
			TextChanged = null;
			GotFocus = null;
			LostFocus = null;
			KeyUp = null;
			KeyDown = null;

			base.Dispose();
		}
	}
}
