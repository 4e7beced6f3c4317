// Stand-in for macOS's AppKit, as bound for C#: responders, views, windows, screens and colours,
// held in memory. It draws nothing: display only calls the views' DrawRect.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSResponder : NSObject
	{
		public virtual NSResponder NextResponder => null;

		public virtual bool AcceptsFirstResponder() => false;
		public virtual bool BecomeFirstResponder() => true;
		public virtual bool ResignFirstResponder() => true;

		// Unhandled events travel up the responder chain, as in AppKit.
		public virtual void KeyDown(NSEvent theEvent) => this.NextResponder?.KeyDown(theEvent);
		public virtual void KeyUp(NSEvent theEvent) => this.NextResponder?.KeyUp(theEvent);
		public virtual void MouseDown(NSEvent theEvent) => this.NextResponder?.MouseDown(theEvent);
		public virtual void MouseUp(NSEvent theEvent) => this.NextResponder?.MouseUp(theEvent);
		public virtual void MouseDragged(NSEvent theEvent) => this.NextResponder?.MouseDragged(theEvent);
		public virtual void RightMouseDown(NSEvent theEvent) => this.NextResponder?.RightMouseDown(theEvent);
		public virtual void RightMouseUp(NSEvent theEvent) => this.NextResponder?.RightMouseUp(theEvent);
		public virtual void MouseMoved(NSEvent theEvent) => this.NextResponder?.MouseMoved(theEvent);
		public virtual void ScrollWheel(NSEvent theEvent) => this.NextResponder?.ScrollWheel(theEvent);
		public virtual void MouseEntered(NSEvent theEvent) => this.NextResponder?.MouseEntered(theEvent);
		public virtual void MouseExited(NSEvent theEvent) => this.NextResponder?.MouseExited(theEvent);
	}

	public enum NSFocusRingType : ulong
	{
		Default = 0,
		None = 1
	}

	public enum NSFocusRingPlacement : ulong
	{
		RingOnly = 0
	}

	[Flags]
	public enum NSTrackingAreaOptions : ulong
	{
		MouseEnteredAndExited = 1,
		ActiveAlways = 0x80
	}

	public class NSTrackingArea : NSObject
	{
		public NSTrackingArea(CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			this.Rect = rect;
			this.Owner = owner;
		}

		public CGRect Rect { get; }
		public NSObject Owner { get; }
		internal bool Inside { get; set; }
	}

	public class NSView : NSResponder
	{
		readonly List<NSView> subviews = new List<NSView>();
		readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea>();
		CGRect frame;
		internal NSWindow window;

		public NSView(CGRect frameRect)
		{
			this.frame = frameRect;
		}

		public CGRect Frame
		{
			get { return this.frame; }
			set
			{
				this.frame = value;
				if (this.Window != null)
				{
					this.UpdateTrackingAreas();
				}
			}
		}

		public CGRect Bounds => new CGRect(0, 0, this.frame.Width, this.frame.Height);

		/// <summary>
		/// A new view needs display, so a window's first display draws every view.
		/// </summary>
		public bool NeedsDisplay { get; set; } = true;
		public bool Hidden { get; set; }
		public string ToolTip { get; set; }
		public NSFocusRingType FocusRingType { get; set; }
		public virtual bool CanBecomeKeyView => false;
		public virtual bool IsFlipped => false;

		public NSView Superview { get; private set; }
		public NSWindow Window => this.window ?? this.Superview?.Window;
		public override NSResponder NextResponder => (NSResponder)this.Superview ?? this.window;

		public void AddSubview(NSView view)
		{
			this.subviews.Add(view);
			view.Superview = this;
			if (this.Window != null)
			{
				view.JoinedWindow();
			}
		}

		internal void JoinedWindow()
		{
			this.UpdateTrackingAreas();
			foreach (var view in this.subviews)
			{
				view.JoinedWindow();
			}
		}

		public virtual void DrawRect(CGRect dirtyRect)
		{
		}

		public virtual void UpdateTrackingAreas()
		{
		}

		public NSTrackingArea[] TrackingAreas() => this.trackingAreas.ToArray();
		public void AddTrackingArea(NSTrackingArea trackingArea) => this.trackingAreas.Add(trackingArea);
		public void RemoveTrackingArea(NSTrackingArea trackingArea) => this.trackingAreas.Remove(trackingArea);

		/// <summary>
		/// Maps a point from the window's coordinates (aView null, origin bottom-left) into this
		/// view's, flipped views included.
		/// </summary>
		public CGPoint ConvertPointFromView(CGPoint aPoint, NSView aView)
		{
			var p = this.Superview == null ? aPoint : this.Superview.ConvertPointFromView(aPoint, null);
			var parentFlipped = this.Superview != null && this.Superview.IsFlipped;
			var dy = p.Y - this.frame.Y;
			return new CGPoint(p.X - this.frame.X, parentFlipped == this.IsFlipped ? dy : this.frame.Height - dy);
		}

		/// <summary>
		/// The deepest visible view under a point given in the window's coordinates.
		/// </summary>
		internal NSView HitTest(CGPoint windowPoint)
		{
			if (this.Hidden || !this.Bounds.Contains(this.ConvertPointFromView(windowPoint, null)))
			{
				return null;
			}
			return this.subviews.AsEnumerable().Reverse().Select(v => v.HitTest(windowPoint)).FirstOrDefault(v => v != null) ?? this;
		}

		internal IEnumerable<NSView> AllViews()
		{
			return new[] { this }.Concat(this.subviews.SelectMany(v => v.AllViews()));
		}

		internal void Display(NSGraphicsContext context)
		{
			if (this.Hidden)
			{
				return;
			}
			if (this.NeedsDisplay)
			{
				var previous = NSGraphicsContext.CurrentContext;
				NSGraphicsContext.CurrentContext = context;
				this.DrawRect(this.Bounds);
				NSGraphicsContext.CurrentContext = previous;
				this.NeedsDisplay = false;
			}
			foreach (var view in this.subviews.ToArray())
			{
				view.Display(context);
			}
		}

		/// <summary>
		/// What `show` prints after the class and frame: the text or value a control holds.
		/// </summary>
		internal virtual string Describe() => "";

		internal void Print(string indent, NSResponder firstResponder)
		{
			Console.WriteLine($"{indent}{this.GetType().Name} {this.frame}{this.Describe()}{(this.Hidden ? " hidden" : "")}{(this == firstResponder ? " *" : "")}");
			foreach (var view in this.subviews)
			{
				view.Print(indent + "  ", firstResponder);
			}
		}
	}

	public class NSGraphicsContext : NSObject
	{
		public static NSGraphicsContext CurrentContext { get; set; }

		public void SaveGraphicsState()
		{
		}

		public void RestoreGraphicsState()
		{
		}
	}

	[Flags]
	public enum NSWindowStyle : ulong
	{
		Titled = 1,
		Closable = 2,
		Miniaturizable = 4,
		Resizable = 8
	}

	public enum NSBackingStore : ulong
	{
		Buffered = 2
	}

	public class NSWindow : NSResponder
	{
		NSView contentView;
		bool shown;
		internal readonly NSGraphicsContext Context = new NSGraphicsContext();

		public event EventHandler DidBecomeKey;
		public event EventHandler DidResignKey;
		public event EventHandler WillClose;

		/// <summary>
		/// The frame is the content rectangle: the stand-in draws no title bar.
		/// </summary>
		public NSWindow(CGRect contentRect, NSWindowStyle aStyle, NSBackingStore bufferingType, bool deferCreation)
		{
			this.Frame = contentRect;
			this.ContentView = new NSView(contentRect);
			this.FirstResponder = this;
		}

		public string Title { get; set; } = "";
		public CGRect Frame { get; private set; }
		public NSResponder FirstResponder { get; private set; }

		public NSView ContentView
		{
			get { return this.contentView; }
			set
			{
				this.contentView = value;
				value.Frame = new CGRect(0, 0, this.Frame.Width, this.Frame.Height);
				value.window = this;
				value.JoinedWindow();
			}
		}

		/// <summary>
		/// Centres the window in the main screen's visible frame, on whole points.
		/// </summary>
		public void Center()
		{
			var visible = NSScreen.MainScreen.VisibleFrame;
			this.Frame = new CGRect(visible.X + nfloat.Floor((visible.Width - this.Frame.Width) / 2),
				visible.Y + nfloat.Floor((visible.Height - this.Frame.Height) / 2), this.Frame.Width, this.Frame.Height);
		}

		public bool MakeFirstResponder(NSResponder responder)
		{
			if (this.FirstResponder != this && !this.FirstResponder.ResignFirstResponder())
			{
				return false;
			}
			this.FirstResponder = responder != null && responder.BecomeFirstResponder() ? responder : this;
			// As in AppKit, a text field is edited through a field editor, to which it resigns
			// at once.
			if (this.FirstResponder is NSTextField field && field.ResignFirstResponder())
			{
				this.FirstResponder = new NSFieldEditor(field);
				return true;
			}
			return this.FirstResponder == responder;
		}

		/// <summary>
		/// The first responder, or the text field that its field editor edits.
		/// </summary>
		internal NSResponder Focus => (this.FirstResponder as NSFieldEditor)?.Field ?? this.FirstResponder;

		public void MakeKeyAndOrderFront(NSObject sender)
		{
			var app = NSApplication.SharedApplication;
			if (!this.shown)
			{
				this.shown = true;
				app.Windows.Add(this);
				Console.WriteLine($"window \"{this.Title}\" at {this.Frame.X},{this.Frame.Y} size {this.Frame.Width}x{this.Frame.Height}");
			}
			if (app.KeyWindow != this)
			{
				app.KeyWindow?.DidResignKey?.Invoke(app.KeyWindow, EventArgs.Empty);
				app.KeyWindow = this;
				this.DidBecomeKey?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Close()
		{
			var app = NSApplication.SharedApplication;
			this.WillClose?.Invoke(this, EventArgs.Empty);
			app.Windows.Remove(this);
			if (app.KeyWindow == this)
			{
				this.DidResignKey?.Invoke(this, EventArgs.Empty);
				app.KeyWindow = null;
				app.Windows.LastOrDefault()?.MakeKeyAndOrderFront(null);
			}
		}
	}

	/// <summary>
	/// Two screens: the primary 1440x900 with a 25 point menu bar and a 70 point Dock, and a
	/// 1920x1080 one to its right with a menu bar only.
	/// </summary>
	public class NSScreen : NSObject
	{
		public static NSScreen[] Screens { get; } = {
			new NSScreen { Frame = new CGRect(0, 0, 1440, 900), VisibleFrame = new CGRect(0, 70, 1440, 805), BackingScaleFactor = 2 },
			new NSScreen { Frame = new CGRect(1440, 0, 1920, 1080), VisibleFrame = new CGRect(1440, 0, 1920, 1055), BackingScaleFactor = 1 }
		};

		/// <summary>
		/// The screen that holds the key window's centre, else the primary.
		/// </summary>
		public static NSScreen MainScreen
		{
			get
			{
				var window = NSApplication.SharedApplication?.KeyWindow;
				var centre = window == null ? new CGPoint(0, 0) : new CGPoint(window.Frame.X + window.Frame.Width / 2, window.Frame.Y + window.Frame.Height / 2);
				return Screens.FirstOrDefault(s => s.Frame.Contains(centre)) ?? Screens[0];
			}
		}

		public CGRect Frame { get; private set; }
		public CGRect VisibleFrame { get; private set; }
		public nfloat BackingScaleFactor { get; private set; }
	}

	public class NSColor : NSObject
	{
		public static NSColor FromCGColor(CGColor cgColor)
		{
			return new NSColor { CGColor = cgColor };
		}

		public CGColor CGColor { get; private set; }
	}
}
