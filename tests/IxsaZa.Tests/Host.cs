using System;
using System.Collections.Generic;
using System.IO;
using IxsaZa;

// AppKit is single-threaded: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IxsaZa.Tests
{
	/// <summary>
	/// Runs an application with input lines on Console.In, as a user would feed it, and returns
	/// what it printed.
	/// </summary>
	static class Host
	{
		public static string Run(Type app, string input)
		{
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			Console.SetIn(new StringReader(input));
			try
			{
				Application.Init(app, new string[0]);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			return output.ToString();
		}

		/// <summary>
		/// Shows a window holding the controls, then runs the input.
		/// </summary>
		public static string Run(string input, params Control[] controls)
		{
			return Run(input, null, controls);
		}

		/// <summary>
		/// Likewise, calling opened once the window shows, before the input.
		/// </summary>
		public static string Run(string input, Action opened, params Control[] controls)
		{
			TestApp.Window = new TestWindow(controls);
			TestApp.Then = opened;
			return Run(typeof(TestApp), input);
		}
	}

	/// <summary>
	/// Has the getting-started program's menus, and shows Window once launched.
	/// </summary>
	class TestApp : Application
	{
		public static Window Window;
		public static Action Then;

		protected override void Opening()
		{
			AppKit.NSApplication.SharedApplication.MainMenu = new getting_started.AppMenu("Test");
		}

		protected override void Opened()
		{
			Window.Show();
			Then?.Invoke();
		}
	}

	/// <summary>
	/// A 600x400 window at (Left, 100), placed by hand unless told to centre.
	/// </summary>
	class TestWindow : Window
	{
		readonly Control[] controls;
		readonly WindowPlacement placement;
		public nfloat Left = 200;

		public TestWindow(Control[] controls, WindowPlacement placement = WindowPlacement.Manual)
		{
			this.controls = controls;
			this.placement = placement;
		}

		protected override void SetupWindow(WindowCreationParameters prm)
		{
			prm.Left = this.Left;
			prm.Top = 100;
			prm.Width = 600;
			prm.Height = 400;
			prm.Title = "Test";
			prm.InitialPlacement = this.placement;
		}

		protected override IEnumerable<Control> SetupControls()
		{
			return this.controls;
		}
	}
}
