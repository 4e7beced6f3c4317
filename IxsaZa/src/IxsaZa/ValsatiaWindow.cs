using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Valsatia.Menus;
using Valsatia.Drawing;
using ObjCRuntime;

namespace IxsaZa
{
	public enum WindowPlacement
	{
		Manual,
		Center
	}

	/// <summary>
	/// Borderless is zero, meaning no bits are set; it cannot be detected with a bitwise AND test,
	/// so compare for equality instead.
	/// </summary>
	[Flags]
	public enum WindowStyle : ulong
	{
		Borderless = 0,
		HasCloseButton = 1 << 1,
		Resizable = 1 << 3,
		Titled = 1 << 0,
		HasMinimizeButton = 1 << 2,
		FullScreenWindow = 1 << 14
	}

	/// <summary>
	/// Filled in by Window.SetupWindow. Left and Top are pixels from the primary screen's
	/// top-left corner.
	/// </summary>
	public class WindowCreationParameters
	{
		public nfloat Left;
		public nfloat Top;
		public nfloat Width;
		public nfloat Height;
		public string Title;
		public WindowPlacement InitialPlacement;
	}

	/// <summary>
	/// A titled window built on the first Show from SetupWindow, holding the controls that
	/// SetupControls returns in a flipped content view, so they are placed from the top-left.
	/// </summary>
	public abstract class Window
	{
		private NSWindow window;
		private readonly List<Control> controls = new List<Control>();

		private sealed class FlippedView : NSView
		{
			public FlippedView(CGRect frameRect) : base(frameRect)
			{
			}

			public override bool IsFlipped
			{
				get { return true; }
			}
		}

		protected abstract void SetupWindow(WindowCreationParameters prm);

		protected abstract IEnumerable<Control> SetupControls();

		public void Show()
		{
			if (this.window == null)
			{
				var prm = new WindowCreationParameters();
				this.SetupWindow(prm);
				// AppKit's origin is the primary screen's bottom-left corner.
				var bottom = NSScreen.Screens[0].Frame.Height - prm.Top - prm.Height;
				this.window = new NSWindow(new CGRect(prm.Left, bottom, prm.Width, prm.Height),
					NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable,
					NSBackingStore.Buffered, false);
				this.window.Title = prm.Title ?? "";
				if (prm.InitialPlacement == WindowPlacement.Center)
				{
					this.window.Center();
				}
				this.window.ContentView = new FlippedView(this.window.ContentView.Frame);
				foreach (var control in this.SetupControls())
				{
					this.window.ContentView.AddSubview(control.Handle);
					this.controls.Add(control);
					control.SetParentWindow(this);
				}
				this.window.DidBecomeKey += (sender, e) => this.controls.ForEach(c => c.Activate());
				this.window.DidResignKey += (sender, e) => this.controls.ForEach(c => c.Deactivate());
				this.window.WillClose += (sender, e) => this.controls.ForEach(c => c.Dispose());
			}
			this.window.MakeKeyAndOrderFront(null);
		}
	}
}
