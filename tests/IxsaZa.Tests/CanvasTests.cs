/*
 * Tests the Canvas control by building one or more canvases, hooking handlers that append to a
 * log, and passing them to Host.Run with a script of input lines such as click, scroll, move, key,
 * type, menu, close and show. Each test then compares the log with the exact order of events it
 * expects. The expected mouse positions treat script coordinates as window points from the
 * top-left, and Host.Run's return value holds the printed output, which the placement test
 * searches.
 */
using System;
using System.Collections.Generic;
using Valsatia.Menus;
using Xunit;

namespace IxsaZa.Tests
{
	/// <summary>
	/// Canvas and the window's handling of its controls, driven by input lines.
	/// </summary>
	public class CanvasTests
	{
		[Fact]
		public void ChildControlsSitInsideTheCanvas()
		{
			// The button is placed relative to the canvas, so the window click at 110,110 lands at
			// 10,10 inside it, within its 50x20 size.
			var button = new Button(5, 5, 50, 20);
			var log = new List<string>();
			button.Opening += (s, e) => log.Add("opening");
			button.Pressed += (s, e) => log.Add("pressed");
			var canvas = new Canvas(100, 100, 200, 100, () => new Control[] { button });

			Host.Run("click 110 110\n", canvas);

			// Opening is expected to be raised before Pressed on a single click.
			Assert.Equal(new[] { "opening", "pressed" }, log);
			// A child control reports the canvas's window as its own.
			Assert.Same(TestApp.Window, button.Window);
		}

		[Fact]
		public void PaintsWhenShownAndAfterAChangeButNotWhenHidden()
		{
			var canvas = new Canvas(10, 10, 100, 50);
			var hidden = new Canvas(10, 100, 100, 50) { Visible = false };
			var log = new List<string>();
			canvas.Paint += (s, e) => log.Add("paint " + e.Graphics.Size.Width);
			// Changing the width inside a mouse handler should cause one more paint at the new
			// size.
			canvas.MouseDown += (s, e) => canvas.Width = 120;
			hidden.Paint += (s, e) => log.Add("hidden paint");
			hidden.MouseDown += (s, e) => log.Add("hidden click");

			Host.Run("click 20 20\nclick 20 110\n", canvas, hidden);

			// The hidden canvas gets neither a paint nor the click at 20,110, even though that
			// point lies inside its frame.
			Assert.Equal(new[] { "paint 100", "paint 120" }, log);
			// Resizing the width leaves left, top and height at their original 10, 10 and 50.
			Assert.Equal((10, 10, 50), ((int)canvas.Left, (int)canvas.Top, (int)canvas.Height));
		}

		[Fact]
		public void MousePointsAreInTheCanvasFromItsTopLeft()
		{
			var canvas = new Canvas(10, 10, 200, 200);
			var log = new List<string>();
			canvas.MouseDown += (s, e) => log.Add($"down {e.Button} {e.X},{e.Y}");
			canvas.MouseUp += (s, e) => log.Add($"up {e.Button} {e.X},{e.Y}");

			Host.Run("click 30 50\nrightclick 30 50\n", canvas);

			// The window point 30,50 minus the canvas origin 10,10 gives 20,40, and a right click
			// reports the same point with the Right button.
			Assert.Equal(new[] { "down Left 20,40", "up Left 20,40", "down Right 20,40", "up Right 20,40" }, log);
		}

		[Fact]
		public void WheelMovesAndTracking()
		{
			var inner = new Canvas(10, 10, 100, 100) { MouseTracking = true };
			var outer = new Canvas(0, 0, 300, 300, () => new Control[] { inner });
			var log = new List<string>();
			inner.MouseWheel += (s, e) => log.Add($"inner wheel {e.X},{e.Y} {e.ScrollingDeltaX},{e.ScrollingDeltaY} {e.HasPreciseScrollingDeltas}");
			outer.MouseWheel += (s, e) => log.Add($"outer wheel {e.X},{e.Y}");
			inner.MouseMoved += (s, e) => log.Add($"moved {e.X},{e.Y}");
			inner.MouseEntered += (s, e) => log.Add("entered");
			inner.MouseExited += (s, e) => log.Add("exited");

			// The first scroll over 20,30 hits inner, which sits at 10,10, so it reports 10,20.
			// The second scroll has no vertical delta, and the test expects only the outer canvas
			// to report it. Because MouseTracking is on, moving to 20,20 raises entered before
			// moved at 10,10, and moving to 200,200 raises exited.
			Host.Run("scroll 20 30 1 -2\nscroll 20 30 3 0\nmove 20 20\nmove 200 200\n", outer);

			Assert.Equal(new[] { "inner wheel 10,20 1,-2 False", "outer wheel 20,30", "entered", "moved 10,10", "exited" }, log);
		}

		[Fact]
		public void FocusAndKeysFollowAcceptsFocus()
		{
			var refusing = new Canvas(10, 10, 100, 100);
			var focusing = new Canvas(10, 10, 100, 100) { AcceptsFocus = true, ShowFocusRing = true };
			var outer = new Canvas(150, 10, 200, 200, () => new Control[] { focusing });
			var field = new TextField(400, 10, 100, 23);
			var log = new List<string>();
			refusing.GotFocus += (s, e) => log.Add("refusing got");
			focusing.GotFocus += (s, e) => log.Add("got " + focusing.HasFocus);
			focusing.LostFocus += (s, e) => log.Add("lost " + focusing.HasFocus);
			focusing.KeyDown += (s, e) =>
			{
				log.Add("down " + e.Characters);
				// Marking x as handled stops it there, so only y goes on to the outer canvas's
				// KeyDown.
				e.Handled = e.Characters == "x";
			};
			focusing.KeyUp += (s, e) => log.Add("up " + e.Characters);
			outer.KeyDown += (s, e) => log.Add("outer down " + e.Characters);

			// The refusing canvas doesn't accept focus and never raises GotFocus. The click at
			// 170,30 reaches focusing through outer at 150,10. The last click, on the text field,
			// moves focus away, so HasFocus is already false inside LostFocus.
			Host.Run("click 20 20\nclick 170 30\nkey x\nkey y\nclick 410 20\n", refusing, outer, field);

			Assert.Equal(new[] { "got True", "down x", "up x", "down y", "outer down y", "up y", "lost False" }, log);
		}

		[Fact]
		public void EditCommandsReachTheCanvasOnlyWhenEnabled()
		{
			var enabled = new Canvas(10, 10, 100, 100) { AcceptsFocus = true };
			var plain = new Canvas(150, 10, 100, 100) { AcceptsFocus = true };
			var log = new List<string>();
			// Only Copy is enabled here. Paste is never delivered, and neither is Copy to plain,
			// which has no EnableSpecialMenu handler.
			enabled.EnableSpecialMenu += (s, e) => e.Enabled = e.Command == SpecialMenuItem.SpecialCommand.Copy;
			enabled.SpecialMenuAction += (s, e) => log.Add("enabled " + e.Command);
			plain.SpecialMenuAction += (s, e) => log.Add("plain " + e.Command);

			Host.Run("click 20 20\nmenu Copy\nmenu Paste\nclick 160 20\nmenu Copy\n", enabled, plain);

			Assert.Equal(new[] { "enabled Copy" }, log);
		}

		[Fact]
		public void WindowsArePlacedByHandOrCentred()
		{
			var output = Host.Run("", () => new TestWindow(new Control[0], WindowPlacement.Center).Show());

			// The expected output lists a window placed by hand and then a centred 600x400 one.
			// Centring in the primary screen's visible frame (0,70,1440,805) gives x =
			// floor((1440-600)/2) = 420 and y = 70 + floor((805-400)/2) = 272.
			Assert.Contains("window \"Test\" at 200,400 size 600x400\nwindow \"Test\" at 420,272 size 600x400\n", output);
		}

		[Fact]
		public void KeyChangesAndClosingReachTheCanvasChildren()
		{
			var field = new TextField(5, 5, 100, 23);
			var canvas = new Canvas(10, 10, 200, 100, () => new Control[] { field });
			var keys = "";
			var log = new List<string>();
			field.KeyDown += (s, e) =>
			{
				keys += e.Characters;
				if (e.Characters == "a")
				{
					new TestWindow(new Control[0]).Show();
				}
			};
			field.Closing += (s, e) => log.Add("field closing");
			canvas.Closing += (s, e) => log.Add("canvas closing");

			// Typing a opens a second window that takes the key window, so b is lost. The first
			// close removes that window, so c reaches the field again. The second close raises
			// Closing on the field before the canvas that holds it.
			Host.Run("click 20 20\ntype a\ntype b\nclose\ntype c\nclose\nshow\n", canvas);

			Assert.Equal("ac", keys);
			Assert.Equal(new[] { "field closing", "canvas closing" }, log);
		}
	}
}
