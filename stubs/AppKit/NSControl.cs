// Stand-in for macOS's AppKit, as bound for C#: controls and menus. They hold their state in
// memory, act on the events the application delivers and send their actions through it.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSTextAlignment : ulong
	{
		Left,
		Right,
		Center,
		Justified,
		Natural
	}

	public enum NSCellStateValue : long
	{
		Mixed = -1,
		Off = 0,
		On = 1
	}

	public class NSControl : NSView
	{
		public NSControl(CGRect frameRect) : base(frameRect)
		{
		}

		/// <summary>
		/// Raised by the control's default action, before the action goes to its target.
		/// </summary>
		public event EventHandler Activated;

		public bool Enabled { get; set; } = true;
		public string StringValue { get; set; } = "";
		public double DoubleValue { get; set; }
		public NSObject Target { get; set; }
		public Selector Action { get; set; }
		public NSFormatter Formatter { get; set; }
		public bool Continuous { get; set; }
		public NSTextAlignment Alignment { get; set; }

		public bool SendAction(Selector theAction, NSObject theTarget)
		{
			return NSApplication.SharedApplication.SendAction(theAction, theTarget, this);
		}

		public void SetNeedsDisplay()
		{
			this.NeedsDisplay = true;
		}

		internal void PerformAction()
		{
			this.Activated?.Invoke(this, EventArgs.Empty);
			if (this.Action != null)
			{
				this.SendAction(this.Action, this.Target);
			}
		}

		// A control tracks the mouse itself: the press, drags and the release do not reach its
		// superviews.
		public override void MouseDown(NSEvent theEvent)
		{
		}

		public override void MouseDragged(NSEvent theEvent)
		{
		}

		public override void MouseUp(NSEvent theEvent)
		{
		}

		internal override string Describe() => $" {this.DoubleValue}";
	}

	public enum NSBezelStyle : ulong
	{
		Rounded = 1
	}

	public class NSButton : NSControl
	{
		public NSButton(CGRect frameRect) : base(frameRect)
		{
		}

		public string Title { get; set; } = "";
		public string KeyEquivalent { get; set; } = "";
		public bool HasDestructiveAction { get; set; }
		public NSBezelStyle BezelStyle { get; set; }

		public override bool AcceptsFirstResponder() => this.Enabled;

		public override void MouseDown(NSEvent theEvent)
		{
			this.PerformClick(this);
		}

		public void PerformClick(NSObject sender)
		{
			if (this.Enabled)
			{
				this.PerformAction();
			}
		}

		internal override string Describe() => $" \"{this.Title}\"";
	}

	public enum NSTextFieldBezelStyle : ulong
	{
		Square = 0,
		Rounded = 1
	}

	/// <summary>
	/// The field's selection, as accessibility reads and sets it.
	/// </summary>
	public class NSTextFieldCell : NSObject
	{
		readonly NSTextField field;

		internal NSTextFieldCell(NSTextField field)
		{
			this.field = field;
		}

		public NSRange AccessibilitySelectedTextRange
		{
			get { return this.field.Selection; }
			set { this.field.Select(value.Location, value.Length); }
		}

		/// <summary>
		/// Setting it replaces the selection and leaves the caret after the new text; nothing is
		/// raised.
		/// </summary>
		public string AccessibilitySelectedText
		{
			get { return this.field.StringValue.Substring((int)this.field.Selection.Location, (int)this.field.Selection.Length); }
			set
			{
				var selection = this.field.Selection;
				this.field.StringValue = this.field.StringValue.Remove((int)selection.Location, (int)selection.Length).Insert((int)selection.Location, value);
				this.field.Select(selection.Location + value.Length, 0);
			}
		}
	}

	public class NSTextField : NSControl
	{
		static string pasteboard;
		nint selectionStart;
		nint selectionLength;
		bool editing;

		public event EventHandler Changed;

		public NSTextField(CGRect frameRect) : base(frameRect)
		{
			this.Cell = new NSTextFieldCell(this);
		}

		public NSTextFieldCell Cell { get; }
		public bool Editable { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public bool Bezeled { get; set; } = true;
		public bool DrawsBackground { get; set; } = true;
		public NSTextFieldBezelStyle BezelStyle { get; set; }
		public NSColor TextColor { get; set; } = NSColor.FromCGColor(new CGColor(0, 0, 0, 1));
		public NSColor BackgroundColor { get; set; } = NSColor.FromCGColor(new CGColor(1, 1, 1, 1));
		public string PlaceholderString { get; set; }

		internal NSRange Selection
		{
			get
			{
				var start = Math.Min(this.selectionStart, this.StringValue.Length);
				return new NSRange(start, Math.Min(this.selectionLength, this.StringValue.Length - start));
			}
		}

		internal void Select(nint start, nint length)
		{
			this.selectionStart = Math.Max(start, 0);
			this.selectionLength = Math.Max(length, 0);
		}

		public override bool AcceptsFirstResponder() => this.Enabled && (this.Editable || this.Selectable);

		/// <summary>
		/// Starts editing with the caret at the end of the text; the window then hands first
		/// responder on to a field editor.
		/// </summary>
		public override bool BecomeFirstResponder()
		{
			if (!this.AcceptsFirstResponder())
			{
				return false;
			}
			this.editing = true;
			this.Select(this.StringValue.Length, 0);
			return true;
		}

		/// <summary>
		/// Called as the field editor resigns: a text that the formatter can't read keeps the
		/// editing on; else the field shows the formatter's text for its value.
		/// </summary>
		internal bool EndEditing()
		{
			NSObject value;
			NSString error;
			if (this.Formatter != null)
			{
				if (!this.Formatter.GetObjectValue(out value, this.StringValue, out error))
				{
					return false;
				}
				this.StringValue = this.Formatter.StringFor(value);
			}
			this.editing = false;
			this.DidEndEditing(new NSNotification());
			return true;
		}

		public virtual void DidEndEditing(NSNotification notification)
		{
		}

		public void SelectText(NSObject sender)
		{
			if (this.Window != null && !this.editing)
			{
				this.Window.MakeFirstResponder(this);
			}
			this.Select(0, this.StringValue.Length);
		}

		/// <summary>
		/// While editing, a character replaces the selection and backspace deletes; keys with
		/// Command or Control, and other control characters, go on up the chain.
		/// </summary>
		public override void KeyDown(NSEvent theEvent)
		{
			var chars = theEvent.Characters;
			if (!this.editing || (theEvent.ModifierFlags & (NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ControlKeyMask)) != 0
				|| chars.Length == 0 || (chars[0] < ' ' && chars != "\u007f"))
			{
				base.KeyDown(theEvent);
				return;
			}
			if (chars == "\u007f" && this.Selection.Length == 0)
			{
				this.Select(this.Selection.Location - 1, this.Selection.Location > 0 ? 1 : 0);
			}
			this.Edit(chars == "\u007f" ? "" : chars);
		}

		/// <summary>
		/// Replaces the selection with text, through the formatter, and raises Changed when the
		/// text changed.
		/// </summary>
		void Edit(string text)
		{
			if (!this.Editable)
			{
				return;
			}
			var selection = this.Selection;
			var old = this.StringValue;
			var proposed = old.Remove((int)selection.Location, (int)selection.Length).Insert((int)selection.Location, text);
			string newString;
			NSString error;
			if (this.Formatter != null && !this.Formatter.IsPartialStringValid(proposed, out newString, out error))
			{
				if (newString == null)
				{
					return;
				}
				proposed = newString;
			}
			this.Select(Math.Min(selection.Location + text.Length, proposed.Length), 0);
			if (proposed != old)
			{
				this.StringValue = proposed;
				this.Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		[Export("cut:")]
		public void Cut(NSObject sender)
		{
			if (this.Editable)
			{
				this.Copy(sender);
				this.Edit("");
			}
		}

		[Export("copy:")]
		public void Copy(NSObject sender)
		{
			if (this.Selection.Length > 0)
			{
				pasteboard = this.Cell.AccessibilitySelectedText;
			}
		}

		[Export("paste:")]
		public void Paste(NSObject sender)
		{
			if (pasteboard != null)
			{
				this.Edit(pasteboard);
			}
		}

		[Export("delete:")]
		public void Delete(NSObject sender)
		{
			this.Edit("");
		}

		[Export("selectAll:")]
		public void SelectAll(NSObject sender)
		{
			this.Select(0, this.StringValue.Length);
		}

		internal override string Describe() => $" \"{this.StringValue}\"";
	}

	/// <summary>
	/// The first responder while a text field is edited: keys and actions go on to the field,
	/// and resigning ends its editing.
	/// </summary>
	internal class NSFieldEditor : NSResponder
	{
		internal NSFieldEditor(NSTextField field)
		{
			this.Field = field;
		}

		internal NSTextField Field { get; }
		public override NSResponder NextResponder => this.Field;
		public override bool ResignFirstResponder() => this.Field.EndEditing();
	}

	public class NSSecureTextField : NSTextField
	{
		public NSSecureTextField(CGRect frameRect) : base(frameRect)
		{
		}

		internal override string Describe() => $" \"{new string('•', this.StringValue.Length)}\"";
	}

	/// <summary>
	/// A click opens its menu; a pick selects the item and sends the pop-up's action.
	/// </summary>
	public class NSPopUpButton : NSButton
	{
		nint selectedIndex = -1;

		public NSPopUpButton(CGRect frameRect, bool pullsDown) : base(frameRect)
		{
			this.Menu = new NSMenu { PopUp = this };
		}

		public NSMenu Menu { get; }
		public nint IndexOfSelectedItem => this.selectedIndex;
		public string TitleOfSelectedItem => this.selectedIndex >= 0 ? this.Menu.Items[this.selectedIndex].Title : null;
		public nint ItemCount => this.Menu.Items.Length;

		public string[] ItemTitles()
		{
			return this.Menu.Items.Select(i => i.Title).ToArray();
		}

		public void AddItem(string title)
		{
			this.Menu.Items = this.Menu.Items.Append(new NSMenuItem(title, "")).ToArray();
			if (this.ItemCount == 1)
			{
				this.selectedIndex = 0;
			}
		}

		public void AddItems(string[] itemTitles)
		{
			foreach (var title in itemTitles)
			{
				this.AddItem(title);
			}
		}

		/// <summary>
		/// The selection keeps its place in the list, moving up when it was the last item.
		/// </summary>
		public void RemoveItem(nint index)
		{
			this.Menu.Items = this.Menu.Items.Where((item, i) => i != index).ToArray();
			if (index < this.selectedIndex || this.selectedIndex >= this.ItemCount)
			{
				this.selectedIndex--;
			}
		}

		public void RemoveAllItems()
		{
			this.Menu.Items = new NSMenuItem[0];
			this.selectedIndex = -1;
		}

		public void SelectItem(nint index)
		{
			this.selectedIndex = index >= 0 && index < this.ItemCount ? index : -1;
		}

		public override void MouseDown(NSEvent theEvent)
		{
			if (this.Enabled)
			{
				NSApplication.SharedApplication.OpenMenu = this.Menu;
			}
		}

		internal void Pick(nint index)
		{
			this.SelectItem(index);
			this.PerformAction();
		}

		internal override string Describe() => $" \"{this.TitleOfSelectedItem}\"";
	}

	public enum NSScrollerPart : ulong
	{
		None,
		DecrementPage,
		Knob,
		IncrementPage,
		DecrementLine,
		IncrementLine,
		KnobSlot
	}

	/// <summary>
	/// Along its long side (from the top, or the left): a line arrow of ScrollerWidth at each end,
	/// and between them the slot with the knob, whose position is DoubleValue (0..1).
	/// </summary>
	public class NSScroller : NSControl
	{
		nfloat dragStart;
		double dragValue;

		public NSScroller(CGRect frameRect) : base(frameRect)
		{
			this.Continuous = true;
		}

		public static nfloat ScrollerWidth => 15;
		public nfloat KnobProportion { get; set; }
		public NSScrollerPart HitPart { get; private set; }
		public override bool IsFlipped => true;

		bool Vertical => this.Frame.Height > this.Frame.Width;
		nfloat Length => this.Vertical ? this.Frame.Height : this.Frame.Width;
		nfloat SlotLength => this.Length - 2 * ScrollerWidth;
		nfloat KnobLength => this.SlotLength * this.KnobProportion;
		nfloat KnobStart => ScrollerWidth + (nfloat)this.DoubleValue * (this.SlotLength - this.KnobLength);

		nfloat Along(NSEvent theEvent)
		{
			var p = this.ConvertPointFromView(theEvent.LocationInWindow, null);
			return this.Vertical ? p.Y : p.X;
		}

		/// <summary>
		/// The knob position for a knob start this far into the slot.
		/// </summary>
		double Fraction(nfloat offset)
		{
			var travel = this.SlotLength - this.KnobLength;
			return travel > 0 ? Math.Clamp((double)(offset / travel), 0, 1) : 0;
		}

		public override void MouseDown(NSEvent theEvent)
		{
			if (!this.Enabled)
			{
				return;
			}
			var pos = this.Along(theEvent);
			this.dragStart = pos;
			this.dragValue = this.DoubleValue;
			if ((theEvent.ModifierFlags & NSEventModifierMask.AlternateKeyMask) != 0 && pos >= ScrollerWidth && pos < this.Length - ScrollerWidth)
			{
				this.HitPart = NSScrollerPart.KnobSlot;
				this.DoubleValue = this.Fraction(pos - ScrollerWidth - this.KnobLength / 2);
			}
			else
			{
				this.HitPart = pos < ScrollerWidth ? NSScrollerPart.DecrementLine
					: pos >= this.Length - ScrollerWidth ? NSScrollerPart.IncrementLine
					: pos < this.KnobStart ? NSScrollerPart.DecrementPage
					: pos >= this.KnobStart + this.KnobLength ? NSScrollerPart.IncrementPage
					: NSScrollerPart.Knob;
			}
			this.PerformAction();
		}

		/// <summary>
		/// A continuous scroller sends its action as the knob moves, another once it is let go.
		/// </summary>
		public override void MouseDragged(NSEvent theEvent)
		{
			if (this.Enabled && this.HitPart == NSScrollerPart.Knob)
			{
				this.DoubleValue = this.Fraction((nfloat)this.dragValue * (this.SlotLength - this.KnobLength) + this.Along(theEvent) - this.dragStart);
				if (this.Continuous)
				{
					this.PerformAction();
				}
			}
		}

		public override void MouseUp(NSEvent theEvent)
		{
			if (this.Enabled && this.HitPart == NSScrollerPart.Knob && !this.Continuous)
			{
				this.PerformAction();
			}
		}
	}

	public enum NSLevelIndicatorStyle : ulong
	{
		Relevancy,
		ContinuousCapacity,
		DiscreteCapacity,
		Rating
	}

	public enum NSTickMarkPosition : ulong
	{
		Below,
		Above,
		Leading = Above,
		Trailing = Below
	}

	public class NSLevelIndicator : NSControl
	{
		public NSLevelIndicator(CGRect frameRect) : base(frameRect)
		{
		}

		public NSLevelIndicatorStyle LevelIndicatorStyle { get; set; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; }
		public double WarningValue { get; set; }
		public double CriticalValue { get; set; }
		public nint TickMarkCount { get; set; }
		public nint MajorTickMarkCount { get; set; }
		public NSTickMarkPosition TickMarkPosition { get; set; }
		public bool DrawsTieredCapacityLevels { get; set; }
		public NSColor FillColor { get; set; }
		public NSColor WarningFillColor { get; set; }
		public NSColor CriticalFillColor { get; set; }

		public double TickMarkValueAt(nint index)
		{
			return this.MinValue + index * (this.MaxValue - this.MinValue) / (this.TickMarkCount - 1);
		}
	}

	public enum NSProgressIndicatorStyle : ulong
	{
		Bar,
		Spinning
	}

	public class NSProgressIndicator : NSView
	{
		bool animating;

		public NSProgressIndicator(CGRect frameRect) : base(frameRect)
		{
		}

		public NSProgressIndicatorStyle Style { get; set; }
		public double MinValue { get; set; }
		public double MaxValue { get; set; } = 100;
		public double DoubleValue { get; set; }
		public bool Indeterminate { get; set; } = true;
		public bool IsDisplayedWhenStopped { get; set; } = true;

		public void StartAnimation(NSObject sender)
		{
			this.animating = true;
		}

		public void StopAnimation(NSObject sender)
		{
			this.animating = false;
		}

		internal override string Describe() => this.Indeterminate ? (this.animating ? " animating" : " stopped") : $" {this.DoubleValue}";
	}

	public class NSMenu : NSObject
	{
		public NSMenu() : this("")
		{
		}

		public NSMenu(string title)
		{
		}
		public NSMenuItem[] Items { get; set; } = new NSMenuItem[0];
		internal NSPopUpButton PopUp { get; set; }

		public void PerformActionForItem(nint index)
		{
			var item = this.Items[index];
			if (this.PopUp != null)
			{
				this.PopUp.Pick(index);
			}
			else if (item.Action != null)
			{
				NSApplication.SharedApplication.SendAction(item.Action, item.Target, item);
			}
		}

		/// <summary>
		/// The menu, this one or a submenu, that holds an item with the title, and its index.
		/// </summary>
		internal NSMenu Find(string title, out int index)
		{
			index = Array.FindIndex(this.Items, i => i.Title == title);
			if (index >= 0)
			{
				return this;
			}
			foreach (var item in this.Items)
			{
				var menu = item.Submenu?.Find(title, out index);
				if (menu != null)
				{
					return menu;
				}
			}
			return null;
		}

		/// <summary>
		/// Picks the item whose key equivalent and modifiers match the key; "\b" is the delete key.
		/// </summary>
		internal bool PerformKeyEquivalent(NSEvent theEvent)
		{
			const NSEventModifierMask keys = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.ControlKeyMask |
				NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
			for (var i = 0; i < this.Items.Length; i++)
			{
				var item = this.Items[i];
				if (item.KeyEquivalent != "" && (item.KeyEquivalent == "\b" ? "\u007f" : item.KeyEquivalent) == theEvent.CharactersIgnoringModifiers
					&& (item.KeyEquivalentModifierMask & keys) == (theEvent.ModifierFlags & keys))
				{
					this.PerformActionForItem(i);
					return true;
				}
				if (item.Submenu != null && item.Submenu.PerformKeyEquivalent(theEvent))
				{
					return true;
				}
			}
			return false;
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem() : this("", "")
		{
		}

		public NSMenuItem(string title, string charCode)
		{
			this.Title = title;
			this.KeyEquivalent = charCode;
		}

		public static NSMenuItem SeparatorItem => new NSMenuItem();

		public string Title { get; set; }
		public string KeyEquivalent { get; set; }
		public NSEventModifierMask KeyEquivalentModifierMask { get; set; } = NSEventModifierMask.CommandKeyMask;
		public NSMenu Submenu { get; set; }
		public Selector Action { get; set; }
		public NSObject Target { get; set; }
	}
}
