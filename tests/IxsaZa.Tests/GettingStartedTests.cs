/*
 * Tests that drive the getting_started App through Host.Run, which feeds the given lines to the
 * program as console input and returns what it printed. Most assertions read the text each "show"
 * line prints: the window header, then each field's frame and text, with an asterisk after the
 * field clicked last. Focus changes are read from Trace output instead. The nested MenuApp checks
 * how menu handlers are looked up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AppKit;
using getting_started;
using Valsatia.Arguments;
using Valsatia.Menus;
using Xunit;

namespace IxsaZa.Tests
{
	/// <summary>
	/// The program gettingstarted, run on input lines as a user would run it.
	/// </summary>
	public class GettingStartedTests
	{
		static string Run(string input) => Host.Run(typeof(App), input);

		[Fact]
		public void StartsWithTheCentredWindowAndItsTwoFields()
		{
			var output = Run("show\n");

			Assert.Contains("window \"My first window\" at 420,272 size 600x400", output);
			Assert.Contains("(10,23,80,23) \"not edit no select\"", output);
			Assert.Contains("(10,55,80,23) \"not edit no select\"", output);
		}

		[Fact]
		public void ClickingAFieldLogsItsFocus()
		{
			var log = new StringWriter();
			var listener = new TextWriterTraceListener(log);
			Trace.Listeners.Add(listener);
			try
			{
				Run("click 20 30\nclick 20 60\n");
			}
			finally
			{
				// Trace.Listeners is process-wide, so the listener is removed even on failure to
				// keep later tests from writing into this log.
				Trace.Listeners.Remove(listener);
			}

			// Carriage returns are stripped so the check holds whatever line ending the listener
			// writes.
			Assert.Equal("textfield_GotFocus textField1\ntextfield_GotFocus textField2\n", log.ToString().Replace("\r", ""));
		}

		[Theory]
		[InlineData("key q cmd\n")]
		[InlineData("menu Quit\n")]
		public void QuitEndsTheProgram(string quit)
		{
			var output = Run(quit + "show\n");

			// The field never appears, so the show line after the quit is never handled.
			Assert.DoesNotContain("(10,23,80,23)", output);
		}

		[Fact]
		public void EditMenuActsOnTheFocusedField()
		{
			// Splitting on the window header puts the text before the first show at index 0.
			// Indexes 1, 2 and 3 hold the three shows: after copy then paste, after cut then
			// delete, and after pasting the cut text.
			var output = Run("click 20 30\nmenu Select all\ntype hello\nmenu Select all\nmenu Copy\n" +
				"click 20 60\nmenu Select all\nmenu Paste\nshow\n" +
				"menu Select all\nmenu Cut\nclick 20 30\nmenu Select all\nmenu Delete\nshow\n" +
				"click 20 60\nmenu Paste\nshow\n").Split("window \"My first window\" (");

			Assert.Contains("(10,23,80,23) \"hello\"\n    NSTextFieldEx (10,55,80,23) \"hello\" *", output[1]);
			Assert.Contains("(10,23,80,23) \"\" *\n    NSTextFieldEx (10,55,80,23) \"\"", output[2]);
			Assert.Contains("(10,55,80,23) \"hello\" *", output[3]);
		}

		[Fact]
		public void EditMenuWithNoFocusedFieldChangesNothing()
		{
			var output = Run("menu Select all\nmenu Cut\nmenu Delete\nmenu Paste\nshow\n");

			Assert.Contains("(10,23,80,23) \"not edit no select\"\n    NSTextFieldEx (10,55,80,23) \"not edit no select\"\n", output);
		}

		[Fact]
		public void HideAndShowAll()
		{
			var error = new StringWriter();
			var stderr = Console.Error;
			Console.SetError(error);
			var output = Run("key h cmd\nshow\nmenu Show All\nmenu Hide Others\nkey h cmd alt\nshow\n")
				.Split("window \"My first window\" (");
			Console.SetError(stderr);

			// Index 0 is everything printed before the first show, so Cmd+H must end it with the
			// hidden notice.
			Assert.EndsWith("application hidden\n", output[0]);
			Assert.DoesNotContain("hidden", output[1]);
			Assert.Equal("", error.ToString());
			var services = NSApplication.SharedApplication.MainMenu.Items[0].Submenu.Items[0];
			Assert.Same(services.Submenu, NSApplication.SharedApplication.ServicesMenu);
		}

		/// <summary>
		/// Two items titled alike, only one of them handled, and a third with no handler.
		/// </summary>
		class MenuApp : Application
		{
			public static readonly List<object> Picked = new List<object>();
			public static MenuItem Handled;

			protected override void Opening()
			{
				// Handled shares the title "Same" with the item keyed b, so only key a may add to
				// Picked.
				Handled = new MenuItem("Same", "a");
				var menu = new NSMenu("Test");
				menu.Items = new NSMenuItem[] { new MenuItem("Same", "b"), Handled, new MenuItem("Other", "c") };
				NSApplication.SharedApplication.MainMenu = new NSMenu { Items = new[] { new NSMenuItem { Submenu = menu } } };
				this.MenuHandlers = new Dictionary<MenuItem, EventHandler<MenuEventArgs>> {
					{ Handled, (sender, e) => Picked.Add(sender) }
				};
			}
		}

		[Fact]
		public void AHandlerIsFoundByTheItemsInstance()
		{
			// Picked is static and outlives each run, so it is emptied first.
			MenuApp.Picked.Clear();

			Host.Run(typeof(MenuApp), "key b cmd\nkey c cmd\nmenu Other\nkey a cmd\n");

			Assert.Equal(new object[] { MenuApp.Handled }, MenuApp.Picked);
		}
	}
}
