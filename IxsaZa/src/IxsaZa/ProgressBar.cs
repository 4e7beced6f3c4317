/*
 * Wraps NSProgressIndicator, passing range, value, style and tooltip straight through to the
 * native control. The indeterminate mode, named Intermediate here, is driven by StartIntermediate
 * and StopIntermediate, which also start and stop its animation.
 */
using System;
using AppKit;
using CoreGraphics;

namespace IxsaZa
{
	public class ProgressBar: Control
	{
		/// <summary>
		/// Style casts these by number to NSProgressIndicatorStyle, so the numbers must match
		/// AppKit's.
		/// </summary>
		public enum ProgressBarStyle: ulong
		{
			Bar = 0,
			Circular = 1,
		}

		public ProgressBar(float x, float y, float width, float height)
		{
			Handle = new NSProgressIndicator(new CGRect(x, y, width, height));
		}

		public ProgressBarStyle Style
		{
			get { return (ProgressBarStyle)((NSProgressIndicator)Handle).Style; }
			set { ((NSProgressIndicator)Handle).Style = (NSProgressIndicatorStyle)value; }
		}

		public double MinValue
		{
			get { return ((NSProgressIndicator)Handle).MinValue; }
			set { ((NSProgressIndicator)Handle).MinValue = value; }
		}

		public double MaxValue
		{
			get { return ((NSProgressIndicator)Handle).MaxValue; }
			set { ((NSProgressIndicator)Handle).MaxValue = value; }
		}

		public double Value
		{
			get { return ((NSProgressIndicator)Handle).DoubleValue; }
			set { ((NSProgressIndicator)Handle).DoubleValue = value; }
		}

		public bool Intermediate
		{
			get { return ((NSProgressIndicator)Handle).Indeterminate; }
			set { ((NSProgressIndicator)Handle).Indeterminate = value; }
		}

		public bool DisplayedWhenStopped
		{
			get { return ((NSProgressIndicator)Handle).IsDisplayedWhenStopped; }
			set { ((NSProgressIndicator)Handle).IsDisplayedWhenStopped = value; }
		}

		/// <summary>
		/// Switches the bar to indeterminate if it is not already, then starts the animation, so
		/// one call is enough from either mode.
		/// </summary>
		public void StartIntermediate()
		{
			if (!((NSProgressIndicator)Handle).Indeterminate)
			{
				((NSProgressIndicator)Handle).Indeterminate = true;
			}
			((NSProgressIndicator)Handle).StartAnimation(null);
		}

		/// <summary>
		/// Does nothing while Indeterminate is false.
		/// </summary>
		public void StopIntermediate()
		{
			if (((NSProgressIndicator)Handle).Indeterminate)
			{
				((NSProgressIndicator)Handle).StopAnimation(null);
			}                                 
		}

		public String ToolTip
		{
			get { return ((NSProgressIndicator)Handle).ToolTip; }
			set { ((NSProgressIndicator)Handle).ToolTip = value; }
		}
	}
}
