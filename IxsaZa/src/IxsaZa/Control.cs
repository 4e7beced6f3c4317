/*
 * Base for wrapped native controls. A subclass stores its NSView in Handle, and this class exposes
 * that view's frame, visibility and focus, keeps a weak link to the containing Window, raises
 * Opening when attached and raises Closing on dispose. Handle must be set in the subclass
 * constructor before any property here is used.
 */
using System;
using AppKit;
using CoreGraphics;
using System.ComponentModel;

namespace IxsaZa
{
	public abstract class Control : IDisposable
	{
		public bool LockRight;
		public bool LockLeft;
		public bool LockTop;
		public bool LockBottom;
		public NSView Handle;

		public event EventHandler Opening;
		public event EventHandler Closing;

		/// <summary>
		/// This is weak so a control does not keep its window alive. Window returns null before
		/// SetParentWindow runs or after the window is collected.
		/// </summary>
		WeakReference<Window> window;

		public Window Window
		{
			get
			{
				Window w;
				if (window != null && window.TryGetTarget(out w))
				{
					return w;
				}
				return null;
			}
		}

		/// <summary>
		/// Each call replaces the window link and raises Opening, so attaching twice raises it
		/// twice.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual void SetParentWindow(Window parentWindow)
		{
			window = new WeakReference<Window>(parentWindow);
			Opening?.Invoke(this, EventArgs.Empty);
		}

		public nfloat Left
		{
			get
			{
				return this.Handle.Frame.Left;
			}
			// CGRect is a value type, so the whole frame is rebuilt with one edge changed and the
			// other three kept, then the view is marked for redraw.
			set
			{
				this.Handle.Frame = new CGRect(value, this.Handle.Frame.Top, this.Handle.Frame.Width, this.Handle.Frame.Height);
				this.Handle.NeedsDisplay = true;
			}
		}

		public nfloat Top
		{
			get
			{
				return this.Handle.Frame.Top;
			}
			set
			{
				this.Handle.Frame = new CGRect(this.Handle.Frame.Left, value, this.Handle.Frame.Width, this.Handle.Frame.Height);
				this.Handle.NeedsDisplay = true;
			}
		}

		public nfloat Width
		{
			get
			{
				return this.Handle.Frame.Width;
			}
			set
			{
				this.Handle.Frame = new CGRect(this.Handle.Frame.Left, this.Handle.Frame.Top, value, this.Handle.Frame.Height);
				this.Handle.NeedsDisplay = true;
			}
		}
		public nfloat Height
		{
			get
			{
				return this.Handle.Frame.Height;
			}
			set
			{
				this.Handle.Frame = new CGRect(this.Handle.Frame.Left, this.Handle.Frame.Top, this.Handle.Frame.Width, value);
				this.Handle.NeedsDisplay = true;
			}
		}

		/// <summary>
		/// This calls the view's BecomeFirstResponder directly and discards its result.
		/// </summary>
		public virtual void SetFocus()
		{
			this.Handle.BecomeFirstResponder();
		}

		public bool Visible
		{
			get
			{
				return !this.Handle.Hidden;
			}
			set
			{
				this.Handle.Hidden = !value;
			}
		}

		internal virtual void Deactivate()
		{

		}

		internal virtual void Activate()
		{

		}

		/// <summary>
		/// Closing is raised first so handlers still see a live Handle; the native view is disposed
		/// last.
		/// </summary>
		public virtual void Dispose()
		{
			Closing?.Invoke(this, EventArgs.Empty);
			Opening = null;
			Closing = null;
			Handle.Dispose();
		}
	}
}
