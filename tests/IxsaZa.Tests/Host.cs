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
			TestApp.Window = new TestWindow(controls);
			return Run(typeof(TestApp), input);
		}
	}

	class TestApp : Application
	{
		public static Window Window;

		protected override void Opened()
		{
			Window.Show();
		}
	}

	/// <summary>
	/// A 600x400 window at (200, 100), placed by hand unless told to centre.
	/// </summary>
	class TestWindow : Window
	{
		readonly Control[] controls;
		readonly WindowPlacement placement;

		public TestWindow(Control[] controls, WindowPlacement placement = WindowPlacement.Manual)
		{
			this.controls = controls;
			this.placement = placement;
		}

		protected override void SetupWindow(WindowCreationParameters prm)
		{
			prm.Left = 200;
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
