/*
 * Event data classes that store their constructor arguments in readonly fields and return them
 * through getter-only properties. The only settable members are KeyEventArgs.Handled and
 * SpecialMenuEventEnablerArgs.Enabled, which handlers write. MouseClickEventArgs and
 * MouseWheelEventArgs extend MouseEventArgs, so they keep its X and Y and add a button or scroll
 * deltas. The enums at the end name mouse buttons and key modifier bits.
 */
using System;
using AppKit;
using Valsatia.Drawing;
using Valsatia.Menus;

namespace Valsatia.Arguments
{
	/// <summary>
	/// X and Y are kept exactly as the caller passes them; nothing here converts coordinates.
	/// </summary>
	public class MouseEventArgs : EventArgs
	{
		readonly nfloat x;
		readonly nfloat y;

		public MouseEventArgs (nfloat x, nfloat y)
		{
			this.x = x;
			this.y = y;
		}

		public nfloat X
		{
			get { return x; }
		}

		public nfloat Y
		{
			get { return y; }
		}
	}

	public class MouseClickEventArgs : MouseEventArgs
	{
		readonly MouseButton button;

		public MouseClickEventArgs (nfloat x, nfloat y, MouseButton button) : base (x, y)
		{
			this.button = button;
		}

		public MouseButton Button
		{
			get { return button; }
		}
	}

	/// <summary>
	/// Both deltas and the precision flag are stored as given; nothing here scales a delta by the
	/// flag.
	/// </summary>
	public class MouseWheelEventArgs : MouseEventArgs
	{
		readonly nfloat scrollingDeltaX;
		readonly nfloat scrollingDeltaY;
		readonly bool hasPreciseScrollingDeltas;

		public MouseWheelEventArgs (	nfloat x,
										nfloat y,
										nfloat scrollingDeltaX,
										nfloat scrollingDeltaY,
										bool hasPreciseScrollingDeltas)
										: base (x, y)
		{
			this.scrollingDeltaX = scrollingDeltaX;
			this.scrollingDeltaY = scrollingDeltaY;
			this.hasPreciseScrollingDeltas = hasPreciseScrollingDeltas;
		}

		public nfloat ScrollingDeltaX
		{
			get { return scrollingDeltaX; }
		}

		public nfloat ScrollingDeltaY
		{
			get { return scrollingDeltaY; }
		}

		public bool HasPreciseScrollingDeltas
		{
			get { return hasPreciseScrollingDeltas; }
		}
	}

	public class PaintEventArgs : EventArgs
	{
		readonly GraphicsContext graphics;

		public PaintEventArgs (GraphicsContext g)
		{
			graphics = g;
		}

		public GraphicsContext Graphics
		{
			get
			{
				return graphics;
			}
		}
	}

	/// <summary>
	/// The constructor takes the column before the row, so new CellEventArgs(2, 5) means column 2,
	/// row 5.
	/// </summary>
	public class CellEventArgs : EventArgs
	{
		readonly int columnIndex;
		readonly int rowIndex;

		public CellEventArgs (int columnIndex, int rowIndex)
		{
			this.columnIndex = columnIndex;
			this.rowIndex = rowIndex;
		}

		public int ColumnIndex
		{
			get { return columnIndex; }
		}

		public int RowIndex
		{
			get { return rowIndex; }
		}
	}

	/// <summary>
	/// Holds two character strings, one with the modifiers applied and one without, plus the
	/// modifier bits. None of them is checked for null.
	/// </summary>
	public class KeyEventArgs : EventArgs
	{
		readonly ushort keyCode;
		readonly string characters;
		readonly string charactersIgnoringModifiers;
		readonly KeyModifierFlags modifierFlags;

		public KeyEventArgs (ushort keyCode, string characters, string charactersIgnoringModifiers, KeyModifierFlags modifierFlags)
		{
			this.keyCode = keyCode;
			this.characters = characters;
			this.charactersIgnoringModifiers = charactersIgnoringModifiers;
			this.modifierFlags = modifierFlags;
		}

		public ushort KeyCode
		{
			get { return keyCode; }
		}

		public string Characters
		{
			get { return characters; }
		}

		public string CharactersIgnoringModifiers
		{
			get { return charactersIgnoringModifiers; }
		}

		public KeyModifierFlags ModifierFlags
		{
			get { return modifierFlags; }
		}

		/// <summary>
		/// A handler sets it to stop the key from going on to the control.
		/// </summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Tells whether the user's action or the program's code brought about the change.
	/// </summary>
	public class ActionEventArgs : EventArgs
	{
		readonly bool invokedByUser;

		public ActionEventArgs (bool invokedByUser)
		{
			this.invokedByUser = invokedByUser;
		}

		public bool InvokedByUser
		{
			get { return invokedByUser; }
		}
	}

	public class MenuEventArgs : EventArgs
	{
	}

	public class SpecialMenuEventArgs : EventArgs
	{
		readonly SpecialMenuItem.SpecialCommand command;

		public SpecialMenuEventArgs (SpecialMenuItem.SpecialCommand command)
		{
			this.command = command;
		}

		public SpecialMenuItem.SpecialCommand Command
		{
			get { return command; }
		}
	}

	/// <summary>
	/// A handler sets Enabled to let the command reach the control.
	/// </summary>
	public class SpecialMenuEventEnablerArgs : SpecialMenuEventArgs
	{
		public SpecialMenuEventEnablerArgs (SpecialMenuItem.SpecialCommand command) : base (command)
		{
		}

		/// <summary>
		/// A bool starts as false, so a command stays disabled unless some handler sets this to
		/// true.
		/// </summary>
		public bool Enabled { get; set; }
	}

	/// <summary>
	/// Left is zero and Right is one.
	/// </summary>
	public enum MouseButton
	{
		Left = 0,
		Right = 1
	}

	/// <summary>
	/// Each key flag is a single bit from 16 to 23, so flags combine by OR: ShiftKey | CommandKey
	/// is 0x20000 | 0x100000 = 0x120000.
	/// </summary>
	[Flags]
	public enum KeyModifierFlags : ulong
	{
		AlphaShiftKey = 1 << 16,
		ShiftKey = 1 << 17,
		ControlKey = 1 << 18,
		AlternateKey = 1 << 19,
		CommandKey = 1 << 20,
		NumericPadKey = 1 << 21,
		HelpKey = 1 << 22,
		FunctionKey = 1 << 23,
		/// <summary>
		/// Covers bits 16 through 31, which includes every key bit above. ANDing a value with this
		/// mask clears its low 16 bits.
		/// </summary>
		DeviceIndependentModifier = 0xffff0000
	}
}
