using System;
using System.Collections.Generic;

using AppKit;
using Foundation;
using IxsaZa;
using Valsatia.Menus;
using Valsatia.Arguments;

namespace getting_started
{
	/// <summary>
	/// Registered under the name AppKit looks up for the application delegate.
	/// </summary>
	[Register ("AppDelegate")]
	public class App : Application
	{			
		/// <summary>
		/// Constructs an instance of App
		/// </summary>
		public App ():base()
		{
		}
		
		/// <summary>
		/// Called just before app launches to display the first Window.
		/// Build the menus.
		/// </summary>
		protected override void Opening()
		{
            AppKit.NSApplication.SharedApplication.MainMenu = new AppMenu ("Test");
            // Quit is looked up by the instance in AppMenu.QuitMenuItem, so the menu must be built
            // first; reversing these two lines would key the handler on null.
            MenuHandlers = new Dictionary<MenuItem, EventHandler<MenuEventArgs>>() {
				{ AppMenu.QuitMenuItem, QuitMenuItem_Action }
			};
		}
		
		/// <summary>
		/// Application Quit menu item handler
		/// </summary>
		private void QuitMenuItem_Action( object sender, EventArgs e)
		{
			// Reached only through the MenuHandlers entry set up in Opening.
			Quit();
		}		
		
		
		/// <summary>
		/// Called after App finished launching and will display the first Window.
		/// </summary>
		protected override void Opened()
		{
			// Create an instance of Window subclass and show it
			MainWindow window = new MainWindow();
			window.Show();
		}
		
		/// <summary>
		/// Main method entry point for application
		/// </summary>
		static void Main (string[] args)
		{
			// Initialize applciation framework
			IxsaZa.Application.Init(typeof(App), args);
		}
		
	}

	public class MainWindow : Window
	{
		TextField textfield1, textfield2;
		
		public MainWindow ()
		{
		}
		
		/// <summary>
		/// Setup window placement and other properties
		/// </summary>
		/// <param name="prm">window creation paramter object</param>
		protected override void SetupWindow (WindowCreationParameters prm)
		{
			prm.Left = 200; 				// 200 px from left of primary screen
			prm.Top = 100; // 100 px from top of primary screen
			prm.Width = 600; 				// create as 600 px wide
			prm.Height = 400; 				// create as 400 px high
			prm.Title = "My first window";	// window title
			// Centre placement decides where the window opens; the Left and Top values above only
			// record a position.
			prm.InitialPlacement = WindowPlacement.Center; // set as initial window location
		}
		
		protected override IEnumerable<Control> SetupControls ()
		{
			// Each field is 80 px wide and 23 px tall; the second starts at 55, leaving a 9 px gap
			// below the first.
			textfield1 = new TextField (10, 23, 80, 23);
			textfield1.Text = "not edit no select";
			textfield1.GotFocus += textfield_GotFocus;
			
			textfield2 = new TextField (10, 55, 80, 23);
			textfield2.Text = "not edit no select";
			textfield2.GotFocus += textfield_GotFocus;

			return new Control[] {
				textfield1,
				textfield2
			};
		}
		
		void textfield_GotFocus (object sender, EventArgs e)
		{
			// Any sender other than textfield1 is reported as textField2, so a third field sharing
			// this handler would be logged under that name.
			System.Diagnostics.Debug.Print (
			    "textfield_GotFocus " + ((TextField)sender == textfield1 ? 
			        "textField1" : "textField2")
			);
		}
		
	}
	/// <summary>
	/// Simple Application Menu class
	/// </summary>
	public class AppMenu : NSMenu
	{		
		/// <summary>
		/// Static so the App can map its handler to it; each new AppMenu replaces the item, and
		/// handlers keyed on an older instance stop matching.
		/// </summary>
		public static MenuItem QuitMenuItem;
		
		public AppMenu (string title) : base (title)
		{
			// Add desktop integration menu items
			var appMenu = new NSMenuItem ();
			// The items only show once this submenu is attached to the main menu's bar item.
			appMenu.Submenu = new NSMenu ();
			
			QuitMenuItem = new MenuItem ("Quit", "q");
			
			appMenu.Submenu.Items = new NSMenuItem[] {
				new ApplicationServicesMenuItem ("Services", "", MenuKeyModifierMask.Command | MenuKeyModifierMask.Option),
				MenuItem.SeparatorItem,
                new ApplicationHideOthersMenuItem("Hide Others", "h", MenuKeyModifierMask.Command | MenuKeyModifierMask.Option),
				new ApplicationHideMenuItem ("Hide", "h", MenuKeyModifierMask.Command),
				new ApplicationShowAllMenuItem ("Show All", "", MenuKeyModifierMask.Command | MenuKeyModifierMask.Option),
				MenuItem.SeparatorItem,
				QuitMenuItem,
			};
			
			var editMenu = new NSMenuItem ();
			editMenu.Submenu = new NSMenu ("Edit");
			editMenu.Submenu.Items = new NSMenuItem[] {
				new CutMenuItem ("Cut", "x", MenuKeyModifierMask.Command),
				new CopyMenuItem ("Copy", "c", MenuKeyModifierMask.Command),
				new PasteMenuItem ("Paste", "v", MenuKeyModifierMask.Command),
				new DeleteMenuItem ("Delete", "\b", MenuKeyModifierMask.Command),
				MenuItem.SeparatorItem,
				new SelectAllMenuItem ("Select all", "a", MenuKeyModifierMask.Command),
			};
            // The first top-level item becomes the application menu, so appMenu must stay ahead of
            // editMenu.
            this.Items = new[] {
				appMenu,
				editMenu,
			};
		}

	}
}
