using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ObjCRuntime;
using Valsatia.Arguments;
using Valsatia.Menus;

namespace IxsaZa
{	    
	/// <summary>
	/// Success is zero, so an unset reply reads as Success.
	/// </summary>
	public enum ApplicationReply : ulong
	{
		Success = 0,
		Cancel = 1,
		Failure = 2
	}
	
	public enum ApplicationAppearance
	{
		SystemDefault,
		Dark,
		Light
    }

	/// <summary>
	/// The application delegate a program derives from: Opening runs before launch finishes,
	/// Opened after, and picking a MenuItem calls the handler MenuHandlers holds for that instance.
	/// </summary>
	public class Application : NSApplicationDelegate
	{
		public Dictionary<MenuItem, EventHandler<MenuEventArgs>> MenuHandlers { get; set; }

		/// <summary>
		/// Makes an instance of type the shared application's delegate and runs the application
		/// until it quits.
		/// </summary>
		public static void Init(Type type, string[] args)
		{
			NSApplication.Init();
			NSApplication.SharedApplication.Delegate = (Application)Activator.CreateInstance(type);
			NSApplication.Main(args);
		}

		public override void WillFinishLaunching(NSNotification notification)
		{
			this.Opening();
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			this.Opened();
		}

		protected virtual void Opening()
		{
		}

		protected virtual void Opened()
		{
		}

		public void Quit()
		{
			NSApplication.SharedApplication.Terminate(this);
		}

		/// <summary>
		/// An item with no handler does nothing.
		/// </summary>
		internal void OnMenuItemSelected(MenuItem item)
		{
			EventHandler<MenuEventArgs> handler;
			if (this.MenuHandlers != null && this.MenuHandlers.TryGetValue(item, out handler))
			{
				handler(item, new MenuEventArgs());
			}
		}
	}
}
