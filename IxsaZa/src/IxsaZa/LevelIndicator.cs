/*
 * Exposes a native AppKit level indicator through a wrapper whose properties each read or write
 * the NSLevelIndicator held in Handle. Enum values pass across by number, and colors convert
 * through CGColor on the way out and through AsNSColor on the way in. The wrapper stores no state
 * of its own, so every read reflects the native control at that moment.
 */
using AppKit;
using Valsatia.Drawing;
using Foundation;
using ObjCRuntime;

namespace IxsaZa
{
	public class LevelIndicator: Control
	{
		/// <summary>
		/// Style casts these values by number to NSLevelIndicatorStyle, so each member must keep
		/// the number AppKit gives the matching style.
		/// </summary>
		public enum LevelIndicatorStyle: ulong
		{
			Relevancy = 0,
			ContinuousCapacity = 1,
			DiscreteCapacity = 2,
			RatingLevel = 3,
		}

		/// <summary>
		/// Leading and Left share Above's value, Trailing and Right Below's, as in AppKit, so reading
		/// TickmarkPosition back yields whichever name the enum formatter picks for 1 or 0.
		/// </summary>
		public enum TickmarkPositioning: ulong
		{
			Above = 1,
			Below = 0,
			Leading = 1,
			Trailing = 0,
			Left = 1,
			Right = 0,
		}

		/// <summary>
		/// The float arguments become the frame rectangle of the native control, in the coordinate
		/// space of whatever view later holds it.
		/// </summary>
		public LevelIndicator(float x, float y, float width, float height)
		{
			Handle = new NSLevelIndicator(new CoreGraphics.CGRect(x, y, width, height));
		}

		/// <summary>
		/// The index goes straight to AppKit, which computes the value from MinValue, MaxValue and
		/// TickmarkCount.
		/// </summary>
		public double TickmarkValueAt(int tickmarkIndex)
		{
			return ((NSLevelIndicator)Handle).TickMarkValueAt(tickmarkIndex);
		}

		/// <summary>
		/// The native count is narrowed to int on read and widened on write.
		/// </summary>
		public int TickmarkCount
		{
			get { return (int)((NSLevelIndicator)Handle).TickMarkCount; }
			set { ((NSLevelIndicator)Handle).TickMarkCount = value; }
		}

		public int MajorTickMarkCount
		{
			get { return (int)((NSLevelIndicator)Handle).MajorTickMarkCount; }
			set { ((NSLevelIndicator)Handle).MajorTickMarkCount = value; }
		}

		public TickmarkPositioning TickmarkPosition
		{
			get { return (TickmarkPositioning)((NSLevelIndicator)Handle).TickMarkPosition; }
			// Casts by number, so the values must stay aligned with NSTickMarkPosition.
			set { ((NSLevelIndicator)Handle).TickMarkPosition = (NSTickMarkPosition)value; }
		}

		public bool DrawsTieredCapacityLevels
		{
			get { return ((NSLevelIndicator)Handle).DrawsTieredCapacityLevels; }
			set { ((NSLevelIndicator)Handle).DrawsTieredCapacityLevels = value; }
		}

		/// <summary>
		/// Each read builds a new Color from the native color's CGColor, so changing the returned
		/// object does not repaint the control.
		/// </summary>
		public Color FillColor {
			get { return new Color(((NSLevelIndicator)Handle).FillColor.CGColor); }
			set { ((NSLevelIndicator)Handle).FillColor = value.AsNSColor; }
		}

		public Color CriticalFillColor {
			get { return new Color(((NSLevelIndicator)Handle).CriticalFillColor.CGColor); }
			set { ((NSLevelIndicator)Handle).CriticalFillColor = value.AsNSColor; }
		}

		public Color WarningFillColor {
			get { return new Color(((NSLevelIndicator)Handle).WarningFillColor.CGColor); }
			set { ((NSLevelIndicator)Handle).WarningFillColor = value.AsNSColor; }
		}

		public LevelIndicatorStyle Style
		{
			get { return (LevelIndicatorStyle)((NSLevelIndicator)Handle).LevelIndicatorStyle; }
			set { ((NSLevelIndicator)Handle).LevelIndicatorStyle = (NSLevelIndicatorStyle)value; }
		}

		public double MinValue
		{
			get { return ((NSLevelIndicator)Handle).MinValue; }
			set { ((NSLevelIndicator)Handle).MinValue = value; }
		}

		public double MaxValue
		{
			get { return ((NSLevelIndicator)Handle).MaxValue; }
			set { ((NSLevelIndicator)Handle).MaxValue = value; }
		}

		/// <summary>
		/// AppKit compares Value with CriticalValue and WarningValue to choose between the fill
		/// colors above for the capacity styles.
		/// </summary>
		public double CriticalValue
		{
			get { return ((NSLevelIndicator)Handle).CriticalValue; }
			set { ((NSLevelIndicator)Handle).CriticalValue = value; }
		}

		public double WarningValue
		{
			get { return ((NSLevelIndicator)Handle).WarningValue; }
			set { ((NSLevelIndicator)Handle).WarningValue = value; }
		}

		/// <summary>
		/// Value maps to the native DoubleValue, which AppKit keeps within MinValue and MaxValue
		/// when it draws.
		/// </summary>
		public double Value
		{
			get { return ((NSLevelIndicator)Handle).DoubleValue; }
			set { ((NSLevelIndicator)Handle).DoubleValue = value; }
		}
	}
}
