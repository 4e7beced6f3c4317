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

			Host.Run("click 20 20\nclick 20 60\nclick 20 100\n", button, other, field);

			Assert.Equal(new[] { "got", "pressed", "lost" }, log);
		}

		[Fact]
		public void DefaultAndCancelButtonsTakeTheirKeys()
		{
			var ok = new Button(10, 10, 80, 30) { IsDefaultButton = true };
			var cancel = new Button(10, 50, 80, 30) { IsDefaultButton = true };
			cancel.IsCancelButton = true;
			cancel.IsDefaultButton = false;
			var log = new List<string>();
			ok.Pressed += (s, e) => log.Add("ok");
			cancel.Pressed += (s, e) => log.Add("cancel");

			Host.Run("key enter\nkey esc\n", ok, cancel);

			Assert.Equal(new[] { "ok", "cancel" }, log);
			Assert.True(cancel.IsCancelButton);
			Assert.False(cancel.IsDefaultButton);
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
			Assert.Equal(new[] { false, true, true }, changes);
		}

		[Fact]
		public void MaximumLengthKeepsTheFirstCharacters()
		{
			var typed = new TextField(10, 10, 100, 23) { MaximumLength = 8 };
			var pasted = new TextField(10, 50, 100, 23) { MaximumLength = 8 };
			var source = new TextField(10, 90, 100, 23) { Text = "abcdefghijkl" };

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

			var output = Host.Run("click 20 20\ntype abc\nclick 20 60\ntype x\nclick 20 100\nclick 20 20\nshow\n", field, secure, label);

			Assert.Equal("fixed", field.Text);
			Assert.Equal("x", secure.Text);
			Assert.Contains("NSTextField (10,90,100,23) \"Name\"\n", output);
			Assert.Equal(new[] { "field got", "field lost", "secure got", "secure changed", "secure lost", "field got" }, log);
		}
	}
}
