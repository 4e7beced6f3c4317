/*
 * Menu shortcut modifiers, using the same bits as KeyModifierFlags' Shift, Alternate and Command.
 */
using System;
using AppKit;
using Foundation;

namespace Valsatia.Menus
{
    [Flags]
	public enum MenuKeyModifierMask : ulong
	{
		None = 0,
		Command = 1 << 20,
		Option = 1 << 19,
		Shift = 1 << 17
	}
}
