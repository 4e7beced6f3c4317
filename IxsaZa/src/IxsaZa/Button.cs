/*
 * Wraps an AppKit NSButton as a Control. Its title, enabled state, tooltip, destructive styling
 * and default or cancel role are exposed as properties, and its activation and focus changes are
 * raised as .NET events. The public constructor builds a rounded NSButtonEx that calls back into
 * OnGotFocus and OnLostFocus on first-responder changes, and it hooks Activated to OnPressed. The
 * default and cancel roles share the one KeyEquivalent slot, so setting one replaces the other.
 */
using System;
using AppKit;
using CoreGraphics;

namespace IxsaZa
{
	public class Button : Control
	{
		public event EventHandler Pressed;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;

		public bool DestructiveAction
		{
			get
			{
				return ((NSButton)this.Handle).HasDestructiveAction;
			}
			set
			{
				((NSButton)this.Handle).HasDestructiveAction = value;
			}
		}

		public bool IsDefaultButton
		{
			get
			{
				return ((NSButton)this.Handle).KeyEquivalent == "\r"; // enter key
			}
			set
			{
				// Return and Escape both live in KeyEquivalent. For example, if the button is the
				// cancel button (Escape), setting IsDefaultButton to false reaches the else
				// branch, finds IsCancelButton true and keeps Escape.
				if (value == true)
				{
					((NSButton)this.Handle).KeyEquivalent = "\r"; // enter key
				}
				else
				{
					// Clearing happens only when the key is not Escape, so turning off the default
					// role never strips a cancel role.
					if (!this.IsCancelButton)
					{
						((NSButton)this.Handle).KeyEquivalent = "";
					}
				}
			}
		}

		public bool IsCancelButton
		{
			get
			{
				return ((NSButton)this.Handle).KeyEquivalent == ((char)27).ToString(); // esc key
			}
			set
			{
				if (value == true)
				{
					((NSButton)this.Handle).KeyEquivalent = ((char)27).ToString(); // esc key
				}
				else
				{
					// This mirrors the default-role setter, so clearing the cancel role leaves a
					// Return key equivalent in place.
					if (!this.IsDefaultButton)
					{
						((NSButton)this.Handle).KeyEquivalent = "";
					}
				}
			}
		}

		public Button(float x, float y, float width, float height)
		{
			// The focus callbacks go in as delegates bound to this wrapper, so each native focus
			// change reaches this object's virtual handlers.
			this.Handle = new NSButtonEx(new CGRect(x, y, width, height), OnGotFocus, OnLostFocus)
			{
				BezelStyle = NSBezelStyle.Rounded
			};
			((NSButton)this.Handle).Activated += OnPressed;
		}

		protected virtual void OnGotFocus()
		{
			GotFocus?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnLostFocus()
		{
			LostFocus?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnPressed(object sender, EventArgs e)
		{
			Pressed?.Invoke(this, EventArgs.Empty);
		}

		public string Caption
		{
			get
			{
				return ((NSButton)this.Handle).Title;
			}
			set
			{
				((NSButton)this.Handle).Title = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return ((NSButton)this.Handle).Enabled;
			}
			set
			{
				((NSButton)this.Handle).Enabled = value;
			}
		}

		public string ToolTip
		{
			get { return ((NSButton)this.Handle).ToolTip; }
			set { ((NSButton)this.Handle).ToolTip = value; }
		}

		/// <summary>
		/// Activated is unhooked and the subscribers are dropped before base disposal releases the
		/// native view.
		/// </summary>
		public override void Dispose()
		{
			((NSButton)this.Handle).Activated -= OnPressed;
			Pressed = null;
			GotFocus = null;
			LostFocus = null;
			base.Dispose();
		}

		/// <summary>
		/// This path wraps an existing NSButton without subscribing to Activated or installing
		/// focus hooks, so Pressed, GotFocus and LostFocus are never raised from it.
		/// </summary>
		internal Button(NSButton button)
		{
			this.Handle = button;
		}

		internal class NSButtonEx : NSButton
		{
			readonly Action gotFocusHandler;
			readonly Action lostFocusHandler;

			public NSButtonEx(CGRect frameRect, Action gotFocusHandler, Action lostFocusHandler) : base(frameRect)
			{
				this.gotFocusHandler = gotFocusHandler;
				this.lostFocusHandler = lostFocusHandler;
			}

			/// <summary>
			/// The handler runs before the base call, so GotFocus is raised whatever AppKit then
			/// returns.
			/// </summary>
			public override bool BecomeFirstResponder()
			{
				this.gotFocusHandler();
				return base.BecomeFirstResponder();
			}

			public override bool ResignFirstResponder()
			{
				this.lostFocusHandler();
				return base.ResignFirstResponder();
			}
		}
	}
}
