using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using IxsaZa;

namespace Valsatia.Menus
{
	/// <summary>
	/// A menu item whose pick, from the menu or by its key equivalent, calls the handler that the
	/// application's MenuHandlers holds for this instance. The key equivalent takes Command.
	/// </summary>
	public class MenuItem : NSMenuItem
	{
		public MenuItem(string title, string keyEquivalent) : base(title, keyEquivalent)
		{
			this.Target = this;
			this.Action = new Selector("menuItemSelected:");
		}

		public MenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask) : this(title, keyEquivalent)
		{
			// MenuKeyModifierMask uses the same bits as NSEventModifierMask.
			this.KeyEquivalentModifierMask = (NSEventModifierMask)modifierMask;
		}

		/// <summary>
		/// For items that send a selector of AppKit's to the target instead, or to the first
		/// responder that takes it when the target is null.
		/// </summary>
		protected MenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask, NSObject target, string selector)
			: this(title, keyEquivalent, modifierMask)
		{
			this.Target = target;
			this.Action = selector == null ? null : new Selector(selector);
		}

		[Export("menuItemSelected:")]
		private void menuItemSelected(NSObject sender)
		{
			(NSApplication.SharedApplication.Delegate as Application)?.OnMenuItemSelected(this);
		}
	}

	/// <summary>
	/// Sends one of the standard edit commands to the first responder that takes it.
	/// </summary>
	public class SpecialMenuItem : MenuItem
	{
		public enum SpecialCommand
		{
			Cut,
			Copy,
			Paste,
			Delete,
			SelectAll
		}

		// Indexed by SpecialCommand.
		private static readonly string[] selectors = { "cut:", "copy:", "paste:", "delete:", "selectAll:" };

		protected SpecialMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask, SpecialCommand command)
			: base(title, keyEquivalent, modifierMask, null, selectors[(int)command])
		{
		}

		public static bool IsSpecialSelector(string name)
		{
			return Array.IndexOf(selectors, name) >= 0;
		}

		public static SpecialCommand SpecialCommandFromSelector(string name)
		{
			return (SpecialCommand)Array.IndexOf(selectors, name);
		}
	}

	public class CutMenuItem : SpecialMenuItem
	{
		public CutMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, SpecialCommand.Cut)
		{
		}
	}

	public class CopyMenuItem : SpecialMenuItem
	{
		public CopyMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, SpecialCommand.Copy)
		{
		}
	}

	public class PasteMenuItem : SpecialMenuItem
	{
		public PasteMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, SpecialCommand.Paste)
		{
		}
	}

	public class DeleteMenuItem : SpecialMenuItem
	{
		public DeleteMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, SpecialCommand.Delete)
		{
		}
	}

	public class SelectAllMenuItem : SpecialMenuItem
	{
		public SelectAllMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, SpecialCommand.SelectAll)
		{
		}
	}

	/// <summary>
	/// Sends its selector to the application itself.
	/// </summary>
	public class ApplicationHideMenuItem : MenuItem
	{
		public ApplicationHideMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, NSApplication.SharedApplication, "hide:")
		{
		}
	}

	public class ApplicationHideOthersMenuItem : MenuItem
	{
		public ApplicationHideOthersMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, NSApplication.SharedApplication, "hideOtherApplications:")
		{
		}
	}

	public class ApplicationShowAllMenuItem : MenuItem
	{
		public ApplicationShowAllMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, NSApplication.SharedApplication, "unhideAllApplications:")
		{
		}
	}

	/// <summary>
	/// Its submenu becomes the application's services menu, which the system fills.
	/// </summary>
	public class ApplicationServicesMenuItem : MenuItem
	{
		public ApplicationServicesMenuItem(string title, string keyEquivalent, MenuKeyModifierMask modifierMask)
			: base(title, keyEquivalent, modifierMask, null, null)
		{
			this.Submenu = new NSMenu(title);
			NSApplication.SharedApplication.ServicesMenu = this.Submenu;
		}
	}
}
