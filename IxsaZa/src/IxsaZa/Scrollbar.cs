/*
 * Presents an integer scrollbar over an NSScroller subclass. The wrapper keeps the range, steps,
 * enabled flag and current value itself. The native scroller holds only a position from 0 to 1 and
 * a knob proportion, and each setter here recomputes both. User clicks reach scrollerAction, which
 * moves the value through SetValue or SetValueByKnob and raises ValueChanged with invokedByUser
 * true. Setting Value from code raises it with false. The native control holds its owner through a
 * weak reference, so it does not keep the wrapper alive.
 */
using System;
using AppKit;
using CoreGraphics;
using Valsatia.Arguments;
using Foundation;

namespace IxsaZa
{
	public class Scrollbar: Control
	{
		private int maximum;
		private int minimum;
		private int pageStep;
		private int lineStep;
		/// <summary>
		/// enabled records the state callers asked for. The native scroller is only enabled when
		/// the range is also non-empty.
		/// </summary>
		private bool enabled;
		private int value;

		public event EventHandler<ActionEventArgs> ValueChanged;

		private sealed class NSScrollerEx : NSScroller
		{
			/// <summary>
			/// liveScrolling is written only by the LiveScrolling setter, which also sets
			/// Continuous to match.
			/// </summary>
			public bool liveScrolling;
			private readonly WeakReference<Scrollbar> owner;

			/// <summary>
			/// The thickness is forced to ScrollerWidth across the shorter side: a 15 by 200 frame
			/// becomes vertical with its width replaced, and a 200 by 15 or square frame becomes
			/// horizontal with its height replaced.
			/// </summary>
			public NSScrollerEx(CoreGraphics.CGRect frameRect, Scrollbar owner) : base(frameRect.Height > frameRect.Width ? new CoreGraphics.CGRect(frameRect.X, frameRect.Y, NSScroller.ScrollerWidth, frameRect.Height) :
				new CoreGraphics.CGRect(frameRect.X, frameRect.Y, frameRect.Width, NSScroller.ScrollerWidth))
			{
				// The scroller is its own target, so clicks arrive at the exported scrollerAction:
				// selector below.
				Target = this;
				Action = new ObjCRuntime.Selector("scrollerAction:");
				this.owner = new WeakReference<Scrollbar>(owner);
				liveScrolling = true;
			}

			[Export("scrollerAction:")]
			public void scrollerAction(NSObject sender)
			{
				Scrollbar scrollbar;
				// If the wrapper has already been collected, the click is ignored.
				if (!this.owner.TryGetTarget(out scrollbar))
				{
					return;
				}
				// Line and page steps go through SetValue, which clamps them: at value 0 with
				// lineStep 1, a decrement asks for -1, which clamps back to 0 and raises nothing.
				switch(this.HitPart)
				{
					case NSScrollerPart.DecrementLine:
						scrollbar.SetValue(scrollbar.value - scrollbar.lineStep, true);
						break;
					case NSScrollerPart.IncrementLine:
						scrollbar.SetValue(scrollbar.value + scrollbar.lineStep, true);
						break;
					case NSScrollerPart.DecrementPage:
						scrollbar.SetValue(scrollbar.value - scrollbar.pageStep, true);
						break;
					case NSScrollerPart.IncrementPage:
						scrollbar.SetValue(scrollbar.value + scrollbar.pageStep, true);
						break;
					// With LiveScrolling off the scroller is not continuous, so value is updated
					// once the knob is let go, not during the drag.
					case NSScrollerPart.Knob:
						scrollbar.SetValueByKnob(DoubleValue);
						break;
					case NSScrollerPart.KnobSlot:
						scrollbar.SetValueByKnob(DoubleValue);
						break;
				}
			}
		}

		public Scrollbar(float x, float y, float width, float height)
		{
			// The new native control starts at position 0, enabled, matching the value and enabled
			// fields set below.
			NSScrollerEx scroller = new NSScrollerEx(new CGRect(x, y, width, height), this);
			scroller.DoubleValue = 0.0;
			scroller.Enabled = true;
			Handle = scroller;
			lineStep = 1;
			minimum = 0;
			maximum = 100;
			// PageStep is set through the property, not the field, so the knob proportion is
			// computed as well: 10 / (100 - 0 + 10), about 0.09.
			PageStep = 10;
			enabled = true;
			value = 0;
		}

		protected void OnValueChanged(bool invokedByUser)
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, new ActionEventArgs(invokedByUser));
			}
		}

		private void SetValueByKnob(double newValue)
		{
			// Maps the knob fraction onto the range and truncates it: with range 0 to 100, a knob
			// at 0.375 gives 37. The native position is not written back because the scroller
			// already shows it.
			int val = (int)Math.Min(Math.Max((maximum - minimum) * newValue + minimum, minimum), maximum);

			if (val != value)
			{
				value = val;
				OnValueChanged(true);
			}
		}

		private void SetValue(int newValue, bool setByUserInterface)
		{
			// The request is clamped before the equality check, so one that clamps to the current
			// value raises nothing.
			newValue = newValue < minimum ? minimum : newValue > maximum ? maximum : newValue;
			if (value == newValue)
			{
				return;
			}

			value = newValue;
			// When minimum equals maximum the native position is left unchanged, so the division
			// by zero is never reached.
			if (maximum != minimum)
			{
				((NSScroller)Handle).DoubleValue = (value - minimum) * 1f / (maximum - minimum);
				((NSScroller)Handle).SetNeedsDisplay();
			}
			OnValueChanged(setByUserInterface);
		}

		public bool LiveScrolling
		{
			get { return ((NSScrollerEx)Handle).liveScrolling; }
			set { ((NSScrollerEx)Handle).liveScrolling = ((NSScrollerEx)Handle).Continuous = value; }
		}

		public int Value
		{
			get { return value; }
			set { SetValue(value, false); }
		}

		public int Minimum
		{
			get { return minimum; }
			set { 
				// Clamps the current value before the bound changes; SetValue still compares
				// against the old minimum, so the knob is placed and sized again after.
				if (Value < value)
				{
					Value = value;
				}
				minimum = value;
				// The native scroller stays disabled while maximum is not above minimum, even if
				// Enabled is true.
				if (maximum != minimum)
				{
					((NSScroller)Handle).DoubleValue = (this.value - minimum) * 1f / (maximum - minimum);
				}
				((NSScroller)Handle).KnobProportion = pageStep * 1f / (maximum - minimum + pageStep);
				((NSScroller)Handle).Enabled = enabled && maximum > minimum;
				((NSScroller)Handle).SetNeedsDisplay();
			}
		}

		public int Maximum
		{
			get { return maximum; }
			set { 
				if (Value > value)
				{
					Value = value;
				}
				maximum = value;
				if (maximum != minimum)
				{
					((NSScroller)Handle).DoubleValue = (this.value - minimum) * 1f / (maximum - minimum);
				}
				((NSScroller)Handle).KnobProportion = pageStep * 1f / (maximum - minimum + pageStep);
				((NSScroller)Handle).Enabled = enabled && maximum > minimum;
				((NSScroller)Handle).SetNeedsDisplay();
			}
		}

		public bool Enabled
		{
			get { return enabled; }
			set {
				// Only a real change touches the native control, and the range still has to be
				// non-empty for it to become enabled.
				if (value != enabled)
				{
					enabled = value;
					((NSScroller)Handle).Enabled = enabled && maximum > minimum;
					((NSScroller)Handle).SetNeedsDisplay();
				}
			}
		}

		public int LineStep
		{
			get { return lineStep; }
			// The line step is stored as given, so a step of 0 makes the arrow clicks clamp to the
			// current value and raise nothing.
			set { lineStep = value; }
		}

		public int PageStep
		{
			get { return pageStep; }
			set
			{
				// The page step is kept at 1 or more, which also keeps the knob proportion above
				// zero.
				if (value < 1)
				{
					value = 1;
				}
				if (value != pageStep)
				{
					// Minimum and Maximum recompute KnobProportion likewise.
					pageStep = value;
					((NSScroller)Handle).KnobProportion = pageStep * 1f / (maximum - minimum + pageStep);
				}
			}
		}

		public override void Dispose()
		{
			// Handlers are dropped before the base disposal so none of them runs during teardown.
			ValueChanged = null;

			base.Dispose();
		}
	}
}
