using System;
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
}
