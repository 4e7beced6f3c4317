 /*
  * Runs a callback on the main run loop through an NSTimer, which is added in the default mode.
  * Start builds a new NSTimer from the current Interval and Repeats, so changing either one only
  * takes effect at the next Start.
  */
 using System;
using Foundation;

namespace Valsatia.Threading
{
	public class Timer: IDisposable
	{
		private NSTimer timer;
		private double interval;
		private bool repeats;
		
		public event EventHandler Action;

		public Timer()
		{
			timer = null;
			repeats = true;
			interval = 1.0;
		}

		public double Interval {
			get { return interval; }
			set { interval = value; }
		}

		public bool Repeats {
			get { return repeats; }
			set { repeats = value; }
		}

		public bool IsRunning {
			get { return timer != null && timer.IsValid; }
		}

		public void Start()
		{
			// IsValid turns false after Stop, or after a non-repeating timer fires, so Start can
			// then be called again.
			if (IsRunning)
			{
				throw new ApplicationException("Timer already running");
			}
			// Interval is in seconds and defaults to 1.0.
			timer = NSTimer.CreateTimer(interval, repeats, OnAction);
			NSRunLoop.Main.AddTimer(timer, NSRunLoopMode.Default);
		}

		protected void OnAction(NSTimer sender)
		{
			if (Action != null)
			{
				Action(this, EventArgs.Empty);
			}
		}

		public void Stop()
		{
			// Stop invalidates the timer but keeps the object, so IsRunning reads false from then
			// on.
			timer?.Invalidate();
		}

		public void Dispose()
		{
			Action = null;
			timer?.Invalidate();
			timer?.Dispose();
		}
	}
}
