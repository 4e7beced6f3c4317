// Stand-in for macOS's Foundation and ObjCRuntime, as bound for C#: objects, selectors and
// dispatch by [Export], strings, the environment, formatters, timers and the run loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using ObjCRuntime;

namespace ObjCRuntime
{
	public class Selector
	{
		public Selector(string name)
		{
			this.Name = name;
		}

		public string Name { get; }
	}
}

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector)
		{
			this.Selector = selector;
		}

		public string Selector { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
		}
	}

	public class NSObject : IDisposable
	{
		static long lastHandle;

		public IntPtr Handle { get; } = new IntPtr(Interlocked.Increment(ref lastHandle));

		/// <summary>
		/// Answers only for selectors that the stand-in's own classes export, as AppKit knows only
		/// those; a subclass that handles more says so by overriding this.
		/// </summary>
		public virtual bool RespondsToSelector(Selector sel)
		{
			var method = this.ExportedMethod(sel.Name);
			return method != null && method.DeclaringType.Assembly == typeof(NSObject).Assembly;
		}

		internal MethodInfo ExportedMethod(string selector)
		{
			return this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == selector);
		}

		/// <summary>
		/// Calls the method exported under the selector with the sender; false when there is none.
		/// </summary>
		internal bool Perform(Selector sel, NSObject sender)
		{
			var method = this.ExportedMethod(sel.Name);
			method?.Invoke(this, new object[] { sender });
			return method != null;
		}

		public virtual void Dispose()
		{
		}
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString(string value)
		{
			this.value = value;
		}

		public static explicit operator string(NSString s)
		{
			return s?.value;
		}

		public override bool Equals(object obj)
		{
			return obj is NSString other && other.value == this.value;
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}
	}

	public class NSDictionary : NSObject
	{
		readonly Dictionary<NSObject, NSObject> entries = new Dictionary<NSObject, NSObject>();

		public bool ContainsKey(NSObject key)
		{
			return this.entries.ContainsKey(key);
		}

		public NSObject this[NSObject key]
		{
			get { return this.entries[key]; }
			internal set { this.entries[key] = value; }
		}
	}

	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();

		/// <summary>
		/// The process's environment as it is at the time of the call.
		/// </summary>
		public NSDictionary Environment
		{
			get
			{
				var dictionary = new NSDictionary();
				foreach (System.Collections.DictionaryEntry e in global::System.Environment.GetEnvironmentVariables())
				{
					dictionary[new NSString((string)e.Key)] = new NSString((string)e.Value);
				}
				return dictionary;
			}
		}
	}

	public class NSNotification : NSObject
	{
	}

	public struct NSRange
	{
		public NSRange(nint location, nint length)
		{
			this.Location = location;
			this.Length = length;
		}

		public nint Location { get; }
		public nint Length { get; }
	}

	public class NSFormatter : NSObject
	{
		/// <summary>
		/// Asked for every text an edit proposes; false with a newString shows that string
		/// instead, false without one refuses the edit.
		/// </summary>
		public virtual bool IsPartialStringValid(string partialString, out string newString, out NSString error)
		{
			newString = null;
			error = null;
			return true;
		}

		/// <summary>
		/// Reads the value a text stands for when editing ends; a subclass must supply it and
		/// StringFor, as in AppKit.
		/// </summary>
		public virtual bool GetObjectValue(out NSObject obj, string str, out NSString error)
		{
			throw new NotSupportedException($"{this.GetType().Name} does not read values");
		}

		public virtual string StringFor(NSObject value)
		{
			throw new NotSupportedException($"{this.GetType().Name} does not write values");
		}
	}

	public class NSDate : NSObject
	{
		internal DateTime Time { get; private set; }

		public static NSDate FromTimeIntervalSinceNow(double seconds)
		{
			return new NSDate { Time = DateTime.UtcNow.AddSeconds(seconds) };
		}
	}

	public class NSTimer : NSObject
	{
		readonly Action<NSTimer> block;

		internal double Interval { get; }
		internal bool Repeats { get; }
		internal DateTime FireTime { get; set; }

		NSTimer(double seconds, bool repeats, Action<NSTimer> block)
		{
			this.Interval = seconds;
			this.Repeats = repeats;
			this.block = block;
		}

		public static NSTimer CreateTimer(double seconds, bool repeats, Action<NSTimer> block)
		{
			return new NSTimer(seconds, repeats, block);
		}

		public bool IsValid { get; private set; } = true;

		public void Invalidate()
		{
			this.IsValid = false;
		}

		internal void Fire()
		{
			if (this.Repeats)
			{
				this.FireTime = DateTime.UtcNow.AddSeconds(Math.Max(this.Interval, 0.0001));
			}
			else
			{
				this.Invalidate();
			}
			this.block(this);
		}
	}

	public enum NSRunLoopMode
	{
		Default
	}

	/// <summary>
	/// The main thread's run loop: it holds the timers and fires those that are due.
	/// </summary>
	public class NSRunLoop : NSObject
	{
		readonly List<NSTimer> timers = new List<NSTimer>();

		public static NSRunLoop Main { get; } = new NSRunLoop();

		public void AddTimer(NSTimer timer, NSRunLoopMode forMode)
		{
			timer.FireTime = DateTime.UtcNow.AddSeconds(timer.Interval);
			this.timers.Add(timer);
		}

		public void RunUntil(NSDate date)
		{
			while (true)
			{
				this.FireDueTimers();
				var left = (date.Time - DateTime.UtcNow).TotalMilliseconds;
				if (left <= 0)
				{
					return;
				}
				var next = this.MillisecondsToNextTimer();
				Thread.Sleep((int)Math.Ceiling(next < 0 ? left : Math.Min(left, next)));
			}
		}

		internal void FireDueTimers()
		{
			this.timers.RemoveAll(t => !t.IsValid);
			foreach (var timer in this.timers.ToArray())
			{
				if (timer.IsValid && timer.FireTime <= DateTime.UtcNow)
				{
					timer.Fire();
				}
			}
		}

		/// <summary>
		/// How long until the next valid timer is due, or -1 when there is none.
		/// </summary>
		internal int MillisecondsToNextTimer()
		{
			var next = this.timers.Where(t => t.IsValid).Select(t => t.FireTime).DefaultIfEmpty(DateTime.MaxValue).Min();
			return next == DateTime.MaxValue ? -1 : (int)Math.Max(0, Math.Ceiling((next - DateTime.UtcNow).TotalMilliseconds));
		}
	}
}
