/*
 * Provides a custom-drawn, focusable view. NSViewEx, a flipped NSView subclass, receives AppKit
 * mouse, key, scroll, paint, focus and edit-menu messages and forwards them through a weak
 * reference to its Canvas, whose protected On methods raise the matching .NET events. Drawing
 * wraps the current graphics context in a GraphicsContext for Paint handlers, then draws a focus
 * ring when focus is accepted, held and shown. Key and menu-enabling forwards return whether a
 * handler claimed the action, so unclaimed keys continue to AppKit. Dispose drops every subscriber
 * before base disposal.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Valsatia.Arguments;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Valsatia.Drawing;
using Valsatia.Menus;

namespace IxsaZa
{
	public class Canvas : ContainerControl
	{
		public event EventHandler<PaintEventArgs> Paint;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		public event EventHandler<MouseClickEventArgs> MouseDown;
		public event EventHandler<MouseClickEventArgs> MouseUp;
		public event EventHandler MouseEntered;
		public event EventHandler MouseExited;
		public event EventHandler<MouseWheelEventArgs> MouseWheel;
		public event EventHandler<MouseEventArgs> MouseMoved;
		public event EventHandler<KeyEventArgs> KeyDown;
		public event EventHandler<KeyEventArgs> KeyUp;

		public event EventHandler<SpecialMenuEventEnablerArgs> EnableSpecialMenu;
		public event EventHandler<SpecialMenuEventArgs> SpecialMenuAction;

		/// <summary>
		/// The native view is created before SetupControls runs, so Handle is already set when
		/// child controls are supplied.
		/// </summary>
		public Canvas(float x, float y, float width, float height, Func<IEnumerable<Control>> setupControls = null)
		{
			this.Handle = new NSViewEx(new CGRect(x, y, width, height), this);
			if (setupControls != null)
			{
				this.SetupControls(setupControls);
			}
		}

		public bool ShowFocusRing
		{
			get { return ((NSViewEx)this.Handle).ShowFocusRing; }
			set { ((NSViewEx)this.Handle).ShowFocusRing = value; }
		}

		public bool AcceptsFocus
		{
			get { return ((NSViewEx)this.Handle).AcceptsFocus; }
			set { ((NSViewEx)this.Handle).AcceptsFocus = value; }
		}

		public bool MouseTracking
		{
			get { return ((NSViewEx)this.Handle).MouseTracking; }
			set { ((NSViewEx)this.Handle).MouseTracking = value; }
		}

		public string ToolTip
		{
			get { return ((NSViewEx)this.Handle).ToolTip; }
			set { ((NSViewEx)this.Handle).ToolTip = value; }
		}
		
		public bool HasFocus
		{
			get
			{
				return ((NSViewEx)this.Handle).HasFocus;
			}
		}

		sealed class NSViewEx : NSView
		{
			/// <summary>
			/// A weak reference means the native view does not keep the Canvas alive. Every
			/// forwarder checks TryGetTarget and silently drops the message once the owner has been
			/// collected.
			/// </summary>
			readonly WeakReference<Canvas> owner;
			bool hasFocus;
			bool acceptsFocus;
			bool showFocusRing;
			bool mouseTracking;

			/// <summary>
			/// These are AppKit C functions, used only in DrawRect to paint a ring-only focus
			/// outline.
			/// </summary>
			[DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSSetFocusRingStyle")]
			static extern void SetFocusRingStyle(NSFocusRingPlacement placement);

			[DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSRectFill")]
			extern static void RectFill(CGRect rect);

			public NSViewEx(CGRect frameRect, Canvas owner)
				: base(frameRect)
			{
				this.FocusRingType = NSFocusRingType.Default;
				this.owner = new WeakReference<Canvas>(owner);
			}

			[Export("respondsToSelector:")]
			public override bool RespondsToSelector(ObjCRuntime.Selector sel)
			{
				// Base is asked first. Only if it says no is a special selector name checked, and
				// then the owner's OnEnableSpecialMenu decides, which returns false when nobody
				// subscribes to EnableSpecialMenu.
				return base.RespondsToSelector(sel) ||
					   (SpecialMenuItem.IsSpecialSelector(sel.Name) && owner.TryGetTarget(out var c) && 
							c.OnEnableSpecialMenu(SpecialMenuItem.SpecialCommandFromSelector(sel.Name)));
			}

			/// <summary>
			/// Each edit action maps its selector to a SpecialCommand and ignores the sender.
			/// </summary>
			[Export("cut:")]
			public void cut(Foundation.NSObject sender)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnSpecialMenuItem(SpecialMenuItem.SpecialCommand.Cut);
				}
			}

			[Export("copy:")]
			public void copy(Foundation.NSObject sender)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnSpecialMenuItem(SpecialMenuItem.SpecialCommand.Copy);
				}
			}

			[Export("paste:")]
			public void paste(Foundation.NSObject sender)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnSpecialMenuItem(SpecialMenuItem.SpecialCommand.Paste);
				}
			}

			[Export("selectAll:")]
			public void selectAll(Foundation.NSObject sender)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnSpecialMenuItem(SpecialMenuItem.SpecialCommand.SelectAll);
				}
			}

			[Export("delete:")]
			public void delete(Foundation.NSObject sender)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnSpecialMenuItem(SpecialMenuItem.SpecialCommand.Delete);
				}
			}

			/// <summary>
			/// A flipped view puts the origin at the top left, so y grows downward in the points
			/// passed to mouse handlers and in drawing.
			/// </summary>
			public override bool IsFlipped
			{
				get { return true; }
			}

			public bool ShowFocusRing
			{
				get { return this.showFocusRing; }
				set
				{
					// A repaint is requested only on a real change while focused, because the ring
					// is drawn only when the view has focus.
					if (value != this.showFocusRing)
					{
						this.showFocusRing = value;
						if (this.hasFocus)
						{
							this.NeedsDisplay = true;
						}
					}
				}
			}

			public bool AcceptsFocus
			{
				get
				{
					return this.acceptsFocus;
				}
				set
				{
					this.acceptsFocus = value;
				}
			}

			public bool MouseTracking
			{
				get
				{
					return this.mouseTracking;
				}
				set
				{
					this.mouseTracking = value;
				}
			}



			public bool HasFocus
			{
				get
				{
					return this.hasFocus;
				}
			}

			public override void ScrollWheel(NSEvent theEvent)
			{
				// Events with zero vertical delta are not forwarded, so a purely horizontal scroll
				// never raises MouseWheel. The base call always runs, so the event still continues
				// to AppKit.
				if (theEvent.DeltaY != 0 && owner.TryGetTarget(out var c))
				{
					// Passing null converts from window coordinates into this flipped view's
					// coordinates.
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseWheel(p.X, p.Y, theEvent.ScrollingDeltaX, theEvent.ScrollingDeltaY, theEvent.HasPreciseScrollingDeltas);
				}

				base.ScrollWheel(theEvent);
			}

			public override void KeyUp(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					// If a KeyUp handler sets Handled, the event stops here; otherwise the base
					// call passes it on.
					if (c.OnKeyUp(theEvent.KeyCode, theEvent.Characters, theEvent.CharactersIgnoringModifiers, (KeyModifierFlags)theEvent.ModifierFlags))
					{
						return;
					}
				}

				base.KeyUp(theEvent);
			}

			public override void KeyDown(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					if (c.OnKeyDown(theEvent.KeyCode, theEvent.Characters, theEvent.CharactersIgnoringModifiers, (KeyModifierFlags)theEvent.ModifierFlags))
					{
						return;
					}
				}

				base.KeyDown(theEvent);
			}

			public override void UpdateTrackingAreas()
			{
				base.UpdateTrackingAreas();
				// When tracking is on, old areas are removed and one area covering the current
				// Bounds is added, so entered and exited events follow resizes. Changing
				// MouseTracking takes effect on the next call AppKit makes here.
				if (this.mouseTracking)
				{
					foreach (var ta in this.TrackingAreas())
					{
						this.RemoveTrackingArea(ta);
					}

					var options = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways;

					var trackingArea = new NSTrackingArea(Bounds, options, this, null);

					AddTrackingArea(trackingArea);
				}
			}

			public override void MouseEntered(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnMouseEntered();
				}
			}

			public override void MouseExited(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnMouseExited();
				}
			}

			public override void MouseMoved(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseMoved(p.X, p.Y);
				}
			}

			/// <summary>
			/// Left-button and right-button overrides differ only in the MouseButton they report;
			/// each passes a point converted to view coordinates.
			/// </summary>
			public override void MouseUp(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseUp(p.X, p.Y, MouseButton.Left);
				}
			}

			public override void RightMouseUp(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseUp(p.X, p.Y, MouseButton.Right);
				}
			}

			public override void MouseDown(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseDown(p.X, p.Y, MouseButton.Left);
				}
			}

			public override void RightMouseDown(NSEvent theEvent)
			{
				if (owner.TryGetTarget(out var c))
				{
					var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
					c.OnMouseDown(p.X, p.Y, MouseButton.Right);
				}
			}

			public override void DrawRect(CGRect dirtyRect)
			{
				var context = NSGraphicsContext.CurrentContext;
				if (context != null)
				{
					// The save and restore pair keeps state changed by Paint handlers from leaking
					// into the focus-ring drawing below.
					context.SaveGraphicsState();

					if (owner.TryGetTarget(out var c))
					{
						using (var gc = new GraphicsContext(context, this.Frame.Size))
						{
							c.OnPaint(gc);

							// If painting left a different current context, the view's own context
							// is put back so the restore and the ring use it.
							var current = NSGraphicsContext.CurrentContext?.Handle;
							if (context.Handle != current)
							{
								NSGraphicsContext.CurrentContext = context;
							}
						}
					}

					context.RestoreGraphicsState();

					// The ring is drawn after the restore, covering the whole frame with ring-only
					// placement so the outline surrounds the view.
					if (this.acceptsFocus && this.hasFocus && this.showFocusRing)
					{
						SetFocusRingStyle(NSFocusRingPlacement.RingOnly);
						RectFill(new CGRect(0, 0, Frame.Width, Frame.Height));
					}
				}
			}

			public override bool CanBecomeKeyView
			{
				get
				{
					return this.acceptsFocus;
				}
			}

			/// <summary>
			/// hasFocus is set only when focus is accepted; otherwise the method returns false
			/// before GotFocus is raised or the base is asked.
			/// </summary>
			public override bool BecomeFirstResponder()
			{
				if (this.acceptsFocus)
				{
					this.hasFocus = true;

					if (this.showFocusRing)
					{
						this.NeedsDisplay = true;
					}
				}

				if (!this.acceptsFocus)
					return false;

				if (owner.TryGetTarget(out var c))
				{
					c.OnGotFocus();
				}

				return base.BecomeFirstResponder();
			}

			/// <summary>
			/// Focus is cleared and a repaint requested when a ring may be showing. LostFocus is
			/// raised on every resign, even when focus was never accepted.
			/// </summary>
			public override bool ResignFirstResponder()
			{
				if (this.acceptsFocus || this.hasFocus)
				{
					this.hasFocus = false;

					if (this.showFocusRing)
					{
						this.NeedsDisplay = true;
					}
				}

				if (owner.TryGetTarget(out var c))
				{
					c.OnLostFocus();
				}

				return base.ResignFirstResponder();
			}

			/// <summary>
			/// This always answers true, while BecomeFirstResponder still refuses when acceptsFocus
			/// is false.
			/// </summary>
			public override bool AcceptsFirstResponder()
			{
				return true;
			}
		}

		protected virtual void OnMouseWheel(nfloat x, nfloat y, nfloat scrollingDeltaX, nfloat scrollingDeltaY, bool hasPreciseScrollingDeltas)
		{
			MouseWheel?.Invoke(this, new MouseWheelEventArgs(x, y, scrollingDeltaX, scrollingDeltaY, hasPreciseScrollingDeltas));
		}

		/// <summary>
		/// With no subscriber it returns false so the native view passes the key on; otherwise the
		/// result is whatever Handled the handlers left.
		/// </summary>
		protected virtual bool OnKeyDown(ushort keyCode, string characters, string charactersIgnoringModifiers, KeyModifierFlags modifierFlags)
		{
			if (KeyDown == null)
				return false;

			var args = new KeyEventArgs(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
			KeyDown?.Invoke(this, args);
			return args.Handled;
		}

		protected virtual bool OnKeyUp(ushort keyCode, string characters, string charactersIgnoringModifiers, KeyModifierFlags modifierFlags)
		{
			if (KeyUp == null)
				return false;

			var args = new KeyEventArgs(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
			KeyUp?.Invoke(this, args);
			return args.Handled;
		}

		protected virtual void OnMouseDown(nfloat x, nfloat y, MouseButton button)
		{
			MouseDown?.Invoke(this, new MouseClickEventArgs(x, y, button));
		}

		protected virtual void OnMouseUp(nfloat x, nfloat y, MouseButton button)
		{
			MouseUp?.Invoke(this, new MouseClickEventArgs(x, y, button));
		}

		protected virtual void OnMouseMoved(nfloat x, nfloat y)
		{
			MouseMoved?.Invoke(this, new MouseEventArgs(x, y));
		}

		protected virtual void OnMouseEntered()
		{
			MouseEntered?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnMouseExited()
		{
			MouseExited?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnGotFocus()
		{
			GotFocus?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnLostFocus()
		{
			LostFocus?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnPaint(GraphicsContext g)
		{
			Paint?.Invoke(this, new PaintEventArgs(g));
		}

		protected virtual void OnSpecialMenuItem(SpecialMenuItem.SpecialCommand command)
		{
			SpecialMenuAction?.Invoke(this, new SpecialMenuEventArgs(command));
		}

		/// <summary>
		/// Without a subscriber the command counts as disabled; otherwise Enabled as set by the
		/// handlers decides.
		/// </summary>
		protected virtual bool OnEnableSpecialMenu(SpecialMenuItem.SpecialCommand command)
		{
			if (EnableSpecialMenu == null)
				return false;

			var args = new SpecialMenuEventEnablerArgs(command);
			EnableSpecialMenu?.Invoke(this, args);
			return args.Enabled;
		}

		/// <summary>
		/// Clearing every event field releases the subscriber references before base disposal.
		/// </summary>
		public override void Dispose()
		{
			Paint = null;
			GotFocus = null;
			LostFocus = null;
			MouseDown = null;
			MouseUp = null;
			MouseEntered = null;
			MouseExited = null;
			MouseWheel = null;
			MouseMoved = null;
			KeyUp = null;
			KeyDown = null;
			EnableSpecialMenu = null;
			SpecialMenuAction = null;
			base.Dispose();
		}
	}
}
