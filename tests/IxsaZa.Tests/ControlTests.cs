/*
 * Tests each control wrapper by placing it in a test window through Host.Run, replaying a script
 * of input lines, and checking what its events record or what the printed view tree contains. An
 * optional action passed before the controls makes programmatic changes, so the tests can tell
 * user changes from code changes through InvokedByUser. The closing tests call screens,
 * environment variables and the timer directly, without a script or with an empty one, and use the
 * AppKit handle behind a wrapper to check values that the wrapper itself doesn't expose.
 */
using System;
using System.Collections.Generic;
using Foundation;
using CoreGraphics;
using Valsatia.Arguments;
using Valsatia.Drawing;
using Valsatia.Threading;
using Xunit;

namespace IxsaZa.Tests
{
	/// <summary>
	/// The controls, placed in a window and driven by input lines.
	/// </summary>
	public class ControlTests
	{
		[Fact]
		public void ButtonPressesOnClickAndFocusMoves()
		{
			var button = new Button(10, 10, 80, 30);
			var other = new Button(10, 50, 80, 30) { Enabled = false };
			var field = new TextField(10, 90, 80, 23);
			var log = new List<string>();
			button.Pressed += (s, e) => log.Add("pressed");
			button.GotFocus += (s, e) => log.Add("got");
			button.LostFocus += (s, e) => log.Add("lost");
			other.Pressed += (s, e) => log.Add("disabled pressed");

			// The disabled button neither presses nor takes focus. Only the later click on the
			// field raises LostFocus on the first button.
			Host.Run("click 20 20\nclick 20 60\nclick 20 100\n", button, other, field);

			Assert.Equal(new[] { "got", "pressed", "lost" }, log);
		}

		[Fact]
		public void DefaultAndCancelButtonsTakeTheirKeys()
		{
			var ok = new Button(10, 10, 80, 30) { IsDefaultButton = true };
			var cancel = new Button(10, 50, 80, 30) { IsDefaultButton = true };
			cancel.IsCancelButton = true;
			// Setting the cancel role first and then clearing the default role should leave the
			// button a cancel button only.
			cancel.IsDefaultButton = false;
			var log = new List<string>();
			ok.Pressed += (s, e) => log.Add("ok");
			cancel.Pressed += (s, e) => log.Add("cancel");

			Host.Run("key enter\nkey esc\n", ok, cancel);

			Assert.Equal(new[] { "ok", "cancel" }, log);
			Assert.True(cancel.IsCancelButton);
			Assert.False(cancel.IsDefaultButton);
			// Clearing a cancel role that the button never had must not change its default role.
			ok.IsCancelButton = false;
			Assert.True(ok.IsDefaultButton);
		}

		[Fact]
		public void TypingChangesTheTextAsTheUser()
		{
			var field = new TextField(10, 10, 100, 23);
			var changes = new List<bool>();
			field.TextChanged += (s, e) => changes.Add(e.InvokedByUser);

			Host.Run("click 20 20\ntype hi\n", () =>
			{
				field.Text = "set";
				field.Text = "set";
			}, field);

			Assert.Equal("sethi", field.Text);
			// Setting the same text twice raises one programmatic change. Typing "hi" raises one
			// user change per character and appends after the set text.
			Assert.Equal(new[] { false, true, true }, changes);
		}

		[Fact]
		public void MaximumLengthKeepsTheFirstCharacters()
		{
			var typed = new TextField(10, 10, 100, 23) { MaximumLength = 8 };
			var pasted = new TextField(10, 50, 100, 23) { MaximumLength = 8 };
			var source = new TextField(10, 90, 100, 23) { Text = "abcdefghijkl" };

			// Twelve typed characters and a pasted twelve-character copy are both cut to the first
			// 8.
			Host.Run("click 20 20\ntype abcdefghijkl\nclick 20 100\nmenu Select all\nmenu Copy\nclick 20 60\nmenu Paste\n", typed, pasted, source);

			Assert.Equal("abcdefgh", typed.Text);
			Assert.Equal("abcdefgh", pasted.Text);
		}

		[Fact]
		public void KeyDownHandlerSeesTheKeyAndCanSwallowIt()
		{
			var field = new TextField(10, 10, 100, 23);
			var down = new List<KeyEventArgs>();
			var up = 0;
			field.KeyDown += (s, e) =>
			{
				down.Add(e);
				e.Handled = e.Characters == "x";
			};
			field.KeyUp += (s, e) => up++;

			// The x is swallowed, so only the shifted y reaches the text, as "Y". KeyUp still
			// fires for both keys, and the test expects key codes 7 and 16 with the Shift flag on
			// the second.
			Host.Run("click 20 20\nkey x\nkey y shift\n", field);

			Assert.Equal("Y", field.Text);
			Assert.Equal(2, up);
			Assert.Equal((ushort)7, down[0].KeyCode);
			Assert.Equal((ushort)16, down[1].KeyCode);
			Assert.Equal(KeyModifierFlags.ShiftKey, down[1].ModifierFlags);
		}

		[Fact]
		public void KeyMonitorGoesWhileTheWindowIsNotKey()
		{
			var field = new TextField(10, 10, 100, 23);
			var keys = "";
			field.KeyDown += (s, e) =>
			{
				keys += e.Characters;
				if (e.Characters == "a")
				{
					new TestWindow(new Control[0]).Show();
				}
			};

			// As in the canvas test, b is typed while the second window is key and is lost. After
			// close, c is typed into the field.
			Host.Run("click 20 20\ntype a\ntype b\nclose\ntype c\n", field);

			Assert.Equal("ac", keys);
			Assert.Equal("ac", field.Text);
		}

		[Fact]
		public void SelectionReadsAndReplaces()
		{
			var field = new TextField(10, 10, 100, 23) { Text = "hello world" };
			var changes = new List<bool>();
			field.TextChanged += (s, e) => changes.Add(e.InvokedByUser);

			Host.Run("", () =>
			{
				// Select(6, 5) on "hello world" covers "world". Replacing it gives "hello there",
				// after which an empty replacement leaves the text unchanged. The test expects
				// just one programmatic change from these steps.
				field.Select(6, 5);
				Assert.Equal(("world", 6, 5), (field.SelectedText, field.SelectionStart, field.SelectionLength));
				field.SelectedText = "there";
				field.SelectedText = "";
				field.SelectAll();
				Assert.Equal("hello there", field.SelectedText);
			}, field);

			Assert.Equal(new[] { false }, changes);
		}

		[Fact]
		public void FocusMovesBetweenFieldsAndAReadOnlyFieldKeepsItsText()
		{
			var field = new TextField(10, 10, 100, 23) { Editable = false, Text = "fixed" };
			var secure = new SecureTextField(10, 50, 100, 23);
			var label = new Label(10, 90, 100, 23) { Caption = "Name" };
			var log = new List<string>();
			field.GotFocus += (s, e) => log.Add("field got");
			field.LostFocus += (s, e) => log.Add("field lost");
			secure.GotFocus += (s, e) => log.Add("secure got");
			secure.LostFocus += (s, e) => log.Add("secure lost");
			secure.KeyDown += (s, e) => log.Add("secure key");
			secure.TextChanged += (s, e) => log.Add("secure changed");

			// The read-only field keeps "fixed" despite typing. The secure field takes "x" but
			// raises no KeyDown, as the log shows. The label is printed as an NSTextField followed
			// by its caption.
			var output = Host.Run("click 20 20\ntype abc\nclick 20 60\ntype x\nclick 20 100\nclick 20 20\nshow\n", field, secure, label);

			Assert.Equal("fixed", field.Text);
			Assert.Equal("x", secure.Text);
			Assert.Contains("NSTextField (10,90,100,23) \"Name\"\n", output);
			Assert.Equal(new[] { "field got", "field lost", "secure got", "secure changed", "secure lost", "field got" }, log);
		}
	
		[Fact]
		public void PopupButtonReportsAUsersPickOnce()
		{
			var popup = new PopupButton(10, 10, 120, 25);
			popup.AddItems(new[] { "A", "B", "C" });
			var changes = new List<(bool, int, string)>();
			popup.SelectionChanged += (s, e) => changes.Add((e.InvokedByUser, popup.SelectedIndex, popup.SelectedTitle));

			// Setting index 2 in code reports C once with InvokedByUser false. The user's pick of
			// B reports once, and picking B again raises nothing because the selection is
			// unchanged.
			Host.Run("click 20 20\nmenu B\nclick 20 20\nmenu B\n", () => popup.SelectedIndex = 2, popup);

			Assert.Equal(new[] { (false, 2, "C"), (true, 1, "B") }, changes);
		}

		[Fact]
		public void PopupButtonItemsReplaceAndRemove()
		{
			var popup = new PopupButton(10, 10, 120, 25);
			var shifted = new PopupButton(10, 50, 120, 25);
			var emptied = new PopupButton(10, 90, 120, 25);
			var raised = 0;
			var picks = new List<string>();
			popup.SelectionChanged += (s, e) => raised++;
			foreach (var button in new[] { popup, shifted, emptied })
			{
				button.SelectionChanged += (s, e) => { if (e.InvokedByUser) picks.Add(button.SelectedTitle); };
			}

			Host.Run("click 20 20\nmenu Z\nclick 20 60\nmenu D\nclick 20 100\nmenu C\n", () =>
			{
				// Giving items to an empty popup raises no change, while replacing A,B with X,Y,Z
				// raises one. Removing items and then setting Items to Q leaves the count still 1
				// with no further event.
				popup.Items = new[] { "A", "B" };
				Assert.Equal(0, raised);
				popup.Items = new[] { "X", "Y", "Z" };
				Assert.Equal(1, raised);
				popup.RemoveItem(0);
				Assert.Equal(new[] { "Y", "Z" }, popup.Items);
				popup.RemoveAllItems();
				popup.Items = new[] { "Q" };
				Assert.Equal((1, 1), (raised, popup.Count));
				popup.AddItems(new[] { "Y", "Z" });
				popup.SelectedIndex = 2;
				popup.Items = new[] { "X", "Y", "Z" };
				shifted.AddItems(new[] { "A", "B", "C", "D" });
				shifted.SelectedIndex = 2;
				shifted.RemoveItem(0);
				emptied.AddItems(new[] { "A", "B", "C" });
				emptied.SelectedIndex = 2;
				emptied.RemoveAllItems();
				emptied.AddItems(new[] { "A", "B", "C" });
			}, popup, shifted, emptied);

			// Each user pick after the programmatic edits is expected to be reported with the
			// picked title.
			Assert.Equal(new[] { "Z", "D", "C" }, picks);
		}

		[Fact]
		public void ScrollbarStepsByLinesAndPagesWithinItsRange()
		{
			var bar = new Scrollbar(10, 10, 15, 200);
			var values = new List<int>();
			bar.ValueChanged += (s, e) => values.Add(e.InvokedByUser ? bar.Value : -1);

			// The expected values imply a line step of 1 and a page step of 10. A click at the top
			// end, once the value is already 0, raises nothing.
			Host.Run("click 15 205\nclick 15 110\nclick 15 30\nclick 15 15\nclick 15 15\n", bar);

			Assert.Equal(new[] { 1, 11, 1, 0 }, values);
		}

		[Fact]
		public void ScrollbarKnobDragFollowsLiveScrollingAndOptionClickJumps()
		{
			var live = new Scrollbar(10, 10, 15, 200);
			var still = new Scrollbar(40, 10, 15, 200) { LiveScrolling = false };
			var values = new List<int>();
			still.ValueChanged += (s, e) => values.Add(still.Value);

			// Dragging the knob from y 30 to 108 sets 50 on both bars. The bar without live
			// scrolling reports only the final value, and an alt click jumps straight to 17.
			Host.Run("drag 15 30 15 108\ndrag 45 30 45 108\nclick 45 60 alt\n", live, still);

			Assert.Equal(50, live.Value);
			Assert.Equal(new[] { 50, 17 }, values);
		}

		[Fact]
		public void ScrollbarSettingsClampAndDisable()
		{
			var disabled = new Scrollbar(10, 10, 15, 200) { Enabled = false };
			var empty = new Scrollbar(40, 10, 15, 200) { Maximum = 0 };
			var bar = new Scrollbar(70, 10, 15, 200) { PageStep = 0 };
			var log = new List<(int, bool)>();
			disabled.ValueChanged += (s, e) => log.Add((-1, e.InvokedByUser));
			empty.ValueChanged += (s, e) => log.Add((-2, e.InvokedByUser));
			bar.ValueChanged += (s, e) => log.Add((bar.Value, e.InvokedByUser));

			Host.Run("click 15 205\nclick 45 205\n", () =>
			{
				bar.Value = 70;
				bar.Maximum = 60;
				bar.Value = -5;
				bar.Minimum = 5;
			}, disabled, empty, bar);

			// A disabled bar and a bar with Maximum 0 raise no events. On the third bar, 70 is
			// clamped to the new maximum 60, -5 to 0, and then to the new minimum 5.
			Assert.Equal(new[] { (70, false), (60, false), (0, false), (5, false) }, log);
			Assert.Equal(1, bar.PageStep);
			var scroller = (AppKit.NSScroller)bar.Handle;
			// PageStep 0 became 1. The value at the minimum gives DoubleValue 0, and the knob
			// proportion 1/56 matches a page of 1 over the range 5..60 plus that page (55 + 1).
			Assert.Equal((0.0, (nfloat)(1f / 56)), (scroller.DoubleValue, scroller.KnobProportion));
			bar.Maximum = 100;
			bar.Value = 60;
			// Lowering Maximum below the value 60 clamps it to 30, which is the top end and so
			// gives DoubleValue 1.
			bar.Maximum = 30;
			Assert.Equal(1.0, scroller.DoubleValue);
		}

		[Fact]
		public void ProgressBarStartsAndStopsIndeterminately()
		{
			var started = new ProgressBar(10, 10, 100, 20) { Intermediate = false };
			var stopped = new ProgressBar(10, 40, 100, 20);
			var determinate = new ProgressBar(10, 70, 100, 20) { Intermediate = false, MaxValue = 50, Value = 40 };

			var output = Host.Run("show\n", () =>
			{
				started.StartIntermediate();
				stopped.StartIntermediate();
				stopped.StopIntermediate();
				determinate.StopIntermediate();
			}, started, stopped, determinate);

			Assert.True(started.Intermediate);
			// The printed tree shows the started bar animating and the stopped one stopped.
			// Stopping a determinate bar keeps showing its value, 40.
			Assert.Contains("(10,10,100,20) animating\n", output);
			Assert.Contains("(10,40,100,20) stopped\n", output);
			Assert.Contains("(10,70,100,20) 40\n", output);
		}

		[Fact]
		public void LevelIndicatorTickmarksAndColours()
		{
			var indicator = new LevelIndicator(10, 10, 100, 20) { MinValue = 10, MaxValue = 20, TickmarkCount = 5 };
			var red = new CGColor(1, 0, 0, 1);
			indicator.WarningFillColor = new Color(red);

			// Five tickmarks over 10..20 are spaced (20-10)/(5-1) = 2.5 apart, so tickmark 1 is at
			// 12.5.
			Assert.Equal(12.5, indicator.TickmarkValueAt(1));
			indicator.TickmarkPosition = LevelIndicator.TickmarkPositioning.Leading;
			Assert.Equal(AppKit.NSTickMarkPosition.Leading, ((AppKit.NSLevelIndicator)indicator.Handle).TickMarkPosition);
			Assert.Same(red, indicator.WarningFillColor.AsNSColor.CGColor);
		}

		[Fact]
		public void ScreensAreMeasuredFromThePrimarysTopLeft()
		{
			var left = 0;
			Host.Run("", () =>
			{
				new TestWindow(new Control[0]) { Left = 1500 }.Show();
				// A window at left 1500 has its centre on the second screen, so the main screen
				// follows the key window there.
				left = Screen.MainScreen.Left;
			});

			Assert.Equal(2, Screen.Count);
			Assert.Throws<ArgumentException>(() => Screen.GetScreen(-1));
			// With two screens, only indexes 0 and 1 are valid.
			Assert.Throws<ArgumentException>(() => Screen.GetScreen(2));
			var primary = Screen.GetScreen(0);
			var second = Screen.GetScreen(1);
			Assert.Equal((1440, 900, 0, 0, 2.0), (primary.Width, primary.Height, primary.Left, primary.Top, primary.ScaleFactor));
			// Positions count down from the primary's top edge: the available top 25 is 900 - (70
			// + 805).
			Assert.Equal((0, 25, 1440, 805), (primary.AvailableLeft, primary.AvailableTop, primary.AvailableWidth, primary.AvailableHeight));
			// The second screen's top edge at 1080 gives 900 - 1080 = -180, and its available top
			// is 900 - 1055 = -155.
			Assert.Equal((1440, -180, -155), (second.Left, second.Top, second.AvailableTop));
			Assert.Equal(1440, left);
		}

		[Fact]
		public void EnvironmentVariableIsNullWhenAbsent()
		{
			Environment.SetEnvironmentVariable("IXSAZA_TEST", "set");

			Assert.Equal("set", System.EnvironmentVariable("IXSAZA_TEST"));
			Assert.Null(System.EnvironmentVariable("IXSAZA_ABSENT"));
		}

		[Fact]
		public void TimerFiresOnTheRunLoopUntilStopped()
		{
			var timer = new Timer { Interval = 0.01 };
			var fired = 0;
			timer.Action += (s, e) => fired++;

			timer.Start();
			// Starting a timer that is already running throws.
			Assert.Throws<ApplicationException>(() => timer.Start());
			NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.2));
			timer.Stop();
			var count = fired;
			NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.05));

			// A wide range allows for run loop timing over 0.2 seconds at a 0.01 interval. After
			// Stop, no further ticks arrive.
			Assert.InRange(count, 2, 20);
			Assert.Equal(count, fired);
			timer.Repeats = false;
			timer.Start();
			NSRunLoop.Main.RunUntil(NSDate.FromTimeIntervalSinceNow(0.1));
			// A non-repeating timer fires once and then reports that it isn't running.
			Assert.Equal(count + 1, fired);
			Assert.False(timer.IsRunning);
		}
	}
}
