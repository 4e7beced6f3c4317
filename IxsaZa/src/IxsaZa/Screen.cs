using System;
using AppKit;

namespace IxsaZa
{
	/// <summary>
	/// Immutable snapshot view of one NSScreen; sizes are truncated to whole points.
	/// </summary>
	public class Screen
	{
		private readonly NSScreen screen;

		public static int Count
		{
			get { return NSScreen.Screens.Length; }
		}

		/// <summary>
		/// Accepts 0 through Count - 1; anything else throws ArgumentException.
		/// </summary>
		public static Screen GetScreen(int index)
		{
			if (index < 0 || index > NSScreen.Screens.Length - 1)
				throw new ArgumentException("Invalid value for index parameter");

			return new Screen(NSScreen.Screens[index]);
		}

		public static Screen MainScreen
		{
			get { return new Screen(NSScreen.MainScreen); }
		}

		private Screen(NSScreen screen)
		{
			this.screen = screen;
		}

		public double ScaleFactor
		{
			get { return screen.BackingScaleFactor; }
		}

		public int Width
		{
			get { return (int)screen.Frame.Width; }

		}
		public int Height
		{
			get { return (int)screen.Frame.Height; }
		}

		public int Left
		{
			get { return (int)screen.Frame.GetMinX(); }
		}

		public int Top
		{
			// Flips against the primary screen's height, the origin of AppKit's coordinates: a
			// screen whose top edge is level with the primary's gives 0.
			get { return (int)(NSScreen.Screens[0].Frame.Height - (screen.Frame.GetMinY() + screen.Frame.Height)); }
		}

		public int AvailableWidth
		{
			get { return (int)screen.VisibleFrame.Width; }
		}

		public int AvailableHeight
		{
			get { return (int)screen.VisibleFrame.Height; }
		}

		public int AvailableLeft
		{
			get { return (int)screen.VisibleFrame.GetMinX(); }
		}

		public int AvailableTop
		{
			// Likewise for the visible frame, which excludes menu bar and Dock: the primary's gives
			// the menu bar's height.
			get { return (int)(NSScreen.Screens[0].Frame.Height - (screen.VisibleFrame.GetMinY() + screen.VisibleFrame.Height)); }
		}
	}
}
