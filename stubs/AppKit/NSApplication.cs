// Stand-in for macOS's AppKit, as bound for C#: the application, its run loop and its events.
// The run loop reads one event a line from Console.In (README.md gives the language), fires due
// timers while it waits and displays what needs display after each event.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSEventType : ulong
	{
		LeftMouseDown = 1,
		LeftMouseUp = 2,
		RightMouseDown = 3,
		RightMouseUp = 4,
		MouseMoved = 5,
		LeftMouseDragged = 6,
		KeyDown = 10,
		KeyUp = 11,
		ScrollWheel = 22
	}

	[Flags]
	public enum NSEventMask : ulong
	{
		KeyDown = 1 << 10
	}

	[Flags]
	public enum NSEventModifierMask : ulong
	{
		ShiftKeyMask = 1 << 17,
		ControlKeyMask = 1 << 18,
		AlternateKeyMask = 1 << 19,
		CommandKeyMask = 1 << 20
	}

	public class NSEvent : NSObject
	{
		/// <summary>
		/// The characters of a Mac ANSI keyboard, each at its key code.
		/// </summary>
		const string KeyCodes = "asdfhgzxcv\0bqweryt123465=97-80]ou[ip\rlj'k;\\,/nm.\t `\u007f\0\u001b";

		internal NSEvent(NSEventType type, CGPoint locationInWindow, NSEventModifierMask modifierFlags)
		{
			this.Type = type;
			this.LocationInWindow = locationInWindow;
			this.ModifierFlags = modifierFlags;
		}

		internal NSEvent(NSEventType type, char key, NSEventModifierMask modifierFlags) : this(type, new CGPoint(0, 0), modifierFlags)
		{
			this.Characters = this.CharactersIgnoringModifiers = key.ToString();
			this.KeyCode = (ushort)Math.Max(0, KeyCodes.IndexOf(char.ToLowerInvariant(key)));
		}

		public NSEventType Type { get; }
		public CGPoint LocationInWindow { get; }
		public NSEventModifierMask ModifierFlags { get; }
		public string Characters { get; }
		public string CharactersIgnoringModifiers { get; }
		public ushort KeyCode { get; }
		public nfloat DeltaY { get; internal set; }
		public nfloat ScrollingDeltaX { get; internal set; }
		public nfloat ScrollingDeltaY { get; internal set; }
		public bool HasPreciseScrollingDeltas { get; internal set; }

		/// <summary>
		/// The handler sees each matching event before it is dispatched; returning null swallows it.
		/// </summary>
		public static NSObject AddLocalMonitorForEventsMatchingMask(NSEventMask mask, Func<NSEvent, NSEvent> handler)
		{
			var monitor = new Monitor { Mask = mask, Handler = handler };
			NSApplication.SharedApplication.Monitors.Add(monitor);
			return monitor;
		}

		public static void RemoveMonitor(NSObject eventMonitor)
		{
			NSApplication.SharedApplication.Monitors.Remove((Monitor)eventMonitor);
		}

		internal class Monitor : NSObject
		{
			internal NSEventMask Mask;
			internal Func<NSEvent, NSEvent> Handler;
		}
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void WillFinishLaunching(NSNotification notification)
		{
		}

		public virtual void DidFinishLaunching(NSNotification notification)
		{
		}
	}

	public class NSApplication : NSResponder
	{
		const string AppKitPath = "/System/Library/Frameworks/AppKit.framework/AppKit";
		internal readonly List<NSWindow> Windows = new List<NSWindow>();
		internal readonly List<NSEvent.Monitor> Monitors = new List<NSEvent.Monitor>();
		bool running;
		bool hidden;
		NSView mouseView;

		/// <summary>
		/// Maps the AppKit framework's path, which Canvas imports from, to the stand-in's C file.
		/// </summary>
		[ModuleInitializer]
		internal static void MapAppKitLibrary()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) => name != AppKitPath ? IntPtr.Zero :
				NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(NSApplication).Assembly.Location), "libappkit.so"));
		}

		public static NSApplication SharedApplication { get; private set; }

		public NSApplicationDelegate Delegate { get; set; }
		public NSMenu MainMenu { get; set; }
		/// <summary>
		/// In this stub this is a plain property that nothing fills, whereas AppKit adds the
		/// available services to the menu it is given.
		/// </summary>
		public NSMenu ServicesMenu { get; set; }
		public NSWindow KeyWindow { get; internal set; }

		/// <summary>
		/// The pop-up menu last clicked open; the next input line closes it.
		/// </summary>
		internal NSMenu OpenMenu { get; set; }

		/// <summary>
		/// Starts a new application, with no windows, menus or monitors.
		/// </summary>
		public static void Init()
		{
			SharedApplication = new NSApplication();
		}

		/// <summary>
		/// Launches the delegate, then runs the loop until Terminate or the end of input, and
		/// closes the windows.
		/// </summary>
		public static void Main(string[] args)
		{
			SharedApplication.Run();
		}

		void Run()
		{
			this.running = true;
			this.Delegate?.WillFinishLaunching(new NSNotification());
			this.Delegate?.DidFinishLaunching(new NSNotification());
			var lines = new BlockingCollection<string>();
			var input = Console.In;
			new Thread(() =>
			{
				for (string line; (line = input.ReadLine()) != null;)
				{
					lines.Add(line);
				}
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (this.running)
			{
				this.Display();
				NSRunLoop.Main.FireDueTimers();
				if (lines.TryTake(out var line, NSRunLoop.Main.MillisecondsToNextTimer()))
				{
					this.Perform(line);
				}
				else if (lines.IsCompleted)
				{
					break;
				}
			}
			foreach (var window in this.Windows.ToArray())
			{
				window.Close();
			}
		}

		public void Terminate(NSObject sender)
		{
			// Only clears the flag, so Run stops after the current line and closes the windows.
			// AppKit's Terminate asks the delegate first and then ends the process without
			// returning.
			this.running = false;
		}

		[Export("hide:")]
		public void Hide(NSObject sender)
		{
			// Only stops Display from drawing, and events still reach the key window, whereas
			// AppKit's hide takes the application's windows off screen.
			this.hidden = true;
		}

		[Export("unhideAllApplications:")]
		public void UnhideAllApplications(NSObject sender)
		{
			this.hidden = false;
		}

		/// <summary>
		/// No other applications run beside this one, so there is nothing to hide.
		/// </summary>
		[Export("hideOtherApplications:")]
		public void HideOtherApplications(NSObject sender)
		{
		}

		void Display()
		{
			foreach (var window in this.hidden ? new NSWindow[0] : this.Windows.ToArray())
			{
				window.ContentView.Display(window.Context);
			}
		}

		/// <summary>
		/// With a target, calls its method exported under the selector; with none, the first
		/// object that responds to it along the key window's responder chain, then the
		/// application and its delegate.
		/// </summary>
		public bool SendAction(Selector theAction, NSObject theTarget, NSObject sender)
		{
			var chain = new List<NSObject>();
			for (var responder = this.KeyWindow?.FirstResponder; responder != null; responder = responder.NextResponder)
			{
				chain.Add(responder);
			}
			chain.Add(this);
			chain.Add(this.Delegate);
			var target = theTarget ?? chain.FirstOrDefault(o => o != null && o.RespondsToSelector(theAction));
			return target != null && target.Perform(theAction, sender);
		}

		public void SendEvent(NSEvent theEvent)
		{
			var window = this.KeyWindow;
			// Every event, mouse events included, goes to the key window and is hit-tested there,
			// whereas AppKit sends each event to the window it belongs to.
			var hit = window?.ContentView.HitTest(theEvent.LocationInWindow);
			switch (theEvent.Type)
			{
				case NSEventType.KeyDown:
					// Monitors are asked only about key-down events here, whereas AppKit calls a
					// local monitor for any event type in its mask.
					foreach (var monitor in this.Monitors.ToArray())
					{
						if ((monitor.Mask & NSEventMask.KeyDown) != 0 && (theEvent = monitor.Handler(theEvent)) == null)
						{
							return;
						}
					}
					if (this.MainMenu != null && this.MainMenu.PerformKeyEquivalent(theEvent))
					{
						return;
					}
					// A button matches on its characters alone, whatever modifiers are held,
					// whereas AppKit also compares the button's key-equivalent modifier mask.
					var button = window?.ContentView.AllViews().OfType<NSButton>().FirstOrDefault(b => b.KeyEquivalent != "" && b.KeyEquivalent == theEvent.Characters);
					if (button != null)
					{
						button.PerformClick(this);
						return;
					}
					window?.FirstResponder.KeyDown(theEvent);
					break;
				case NSEventType.KeyUp:
					window?.FirstResponder.KeyUp(theEvent);
					break;
				case NSEventType.LeftMouseDown:
					this.mouseView = hit;
					if (hit != null && hit != window.Focus && hit.AcceptsFirstResponder())
					{
						window.MakeFirstResponder(hit);
					}
					hit?.MouseDown(theEvent);
					break;
				case NSEventType.LeftMouseDragged:
					this.mouseView?.MouseDragged(theEvent);
					break;
				case NSEventType.LeftMouseUp:
					this.mouseView?.MouseUp(theEvent);
					this.mouseView = null;
					break;
				case NSEventType.RightMouseDown:
					hit?.RightMouseDown(theEvent);
					break;
				case NSEventType.RightMouseUp:
					hit?.RightMouseUp(theEvent);
					break;
				case NSEventType.ScrollWheel:
					hit?.ScrollWheel(theEvent);
					break;
				case NSEventType.MouseMoved:
					foreach (var view in window?.ContentView.AllViews() ?? new NSView[0])
					{
						foreach (var area in view.TrackingAreas())
						{
							var inside = !view.Hidden && area.Rect.Contains(view.ConvertPointFromView(theEvent.LocationInWindow, null));
							if (inside != area.Inside)
							{
								area.Inside = inside;
								if (inside)
								{
									(area.Owner as NSResponder)?.MouseEntered(theEvent);
								}
								else
								{
									(area.Owner as NSResponder)?.MouseExited(theEvent);
								}
							}
						}
					}
					hit?.MouseMoved(theEvent);
					break;
			}
		}

		/// <summary>
		/// Carries out one input line; a line that cannot be read is reported on stderr.
		/// </summary>
		internal void Perform(string line)
		{
			var popUp = this.OpenMenu;
			this.OpenMenu = null;
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var command = words.FirstOrDefault() ?? "";
			var text = line.TrimStart().Length > command.Length ? line.TrimStart().Substring(command.Length + 1) : "";
			List<NSEvent> events;
			try
			{
				events = this.Parse(command, words, text);
			}
			catch (FormatException e)
			{
				Console.Error.WriteLine($"bad line \"{line}\": {e.Message}");
				return;
			}
			foreach (var e in events)
			{
				this.SendEvent(e);
			}
			switch (command)
			{
				case "menu":
					var index = 0;
					var menu = (popUp ?? this.MainMenu)?.Find(text, out index);
					if (menu == null)
					{
						Console.Error.WriteLine($"bad line \"{line}\": no menu item \"{text}\"");
						return;
					}
					menu.PerformActionForItem(index);
					break;
				case "show":
					if (this.hidden)
					{
						Console.WriteLine("application hidden");
					}
					Console.WriteLine(this.KeyWindow == null ? "no key window" : $"window \"{this.KeyWindow.Title}\" {this.KeyWindow.Frame}");
					this.KeyWindow?.ContentView.Print("  ", this.KeyWindow.Focus);
					break;
				case "close":
					this.KeyWindow?.Close();
					break;
			}
		}

		/// <summary>
		/// The events an input line stands for. Points are in the key window's content area,
		/// origin top-left; the events carry them with AppKit's origin, bottom-left.
		/// </summary>
		List<NSEvent> Parse(string command, string[] words, string text)
		{
			var events = new List<NSEvent>();
			Func<int, CGPoint> point = i =>
			{
				if (this.KeyWindow == null)
				{
					throw new FormatException("no key window");
				}
				return new CGPoint(Number(words, i), this.KeyWindow.Frame.Height - Number(words, i + 1));
			};
			switch (command)
			{
				case "click":
				case "rightclick":
					var right = command == "rightclick";
					events.Add(new NSEvent(right ? NSEventType.RightMouseDown : NSEventType.LeftMouseDown, point(1), Modifiers(words, 3)));
					events.Add(new NSEvent(right ? NSEventType.RightMouseUp : NSEventType.LeftMouseUp, point(1), Modifiers(words, 3)));
					break;
				case "drag":
					events.Add(new NSEvent(NSEventType.LeftMouseDown, point(1), 0));
					events.Add(new NSEvent(NSEventType.LeftMouseDragged, point(3), 0));
					events.Add(new NSEvent(NSEventType.LeftMouseUp, point(3), 0));
					break;
				case "move":
					events.Add(new NSEvent(NSEventType.MouseMoved, point(1), 0));
					break;
				case "scroll":
					events.Add(new NSEvent(NSEventType.ScrollWheel, point(1), 0)
					{
						DeltaY = Number(words, 4),
						ScrollingDeltaX = Number(words, 3),
						ScrollingDeltaY = Number(words, 4)
					});
					break;
				case "key":
					var names = new Dictionary<string, char> { { "enter", '\r' }, { "esc", '\u001b' }, { "tab", '\t' }, { "backspace", '\u007f' } };
					var key = words.Length < 2 ? throw new FormatException("key needs a key")
						: names.ContainsKey(words[1]) ? names[words[1]]
						: words[1].Length == 1 ? words[1][0] : throw new FormatException($"unknown key {words[1]}");
					var modifiers = Modifiers(words, 2);
					if ((modifiers & NSEventModifierMask.ShiftKeyMask) != 0)
					{
						key = char.ToUpperInvariant(key);
					}
					events.Add(new NSEvent(NSEventType.KeyDown, key, modifiers));
					events.Add(new NSEvent(NSEventType.KeyUp, key, modifiers));
					break;
				case "type":
					foreach (var c in text)
					{
						var shift = char.IsUpper(c) ? NSEventModifierMask.ShiftKeyMask : 0;
						events.Add(new NSEvent(NSEventType.KeyDown, c, shift));
						events.Add(new NSEvent(NSEventType.KeyUp, c, shift));
					}
					break;
				case "menu":
				case "show":
				case "close":
					break;
				default:
					throw new FormatException("unknown command");
			}
			return events;
		}

		static nfloat Number(string[] words, int index)
		{
			if (index >= words.Length)
			{
				throw new FormatException("a number is missing");
			}
			return (nfloat)double.Parse(words[index], CultureInfo.InvariantCulture);
		}

		static NSEventModifierMask Modifiers(string[] words, int from)
		{
			var masks = new Dictionary<string, NSEventModifierMask> {
				{ "cmd", NSEventModifierMask.CommandKeyMask }, { "alt", NSEventModifierMask.AlternateKeyMask },
				{ "shift", NSEventModifierMask.ShiftKeyMask }, { "ctrl", NSEventModifierMask.ControlKeyMask }
			};
			NSEventModifierMask result = 0;
			foreach (var word in words.Skip(from))
			{
				result |= masks.ContainsKey(word) ? masks[word] : throw new FormatException($"unknown modifier {word}");
			}
			return result;
		}
	}
}
