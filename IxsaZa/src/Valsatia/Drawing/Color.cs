using AppKit;
using CoreGraphics;

namespace Valsatia.Drawing
{
	/// <summary>
	/// A colour held as its CGColor.
	/// </summary>
	public class Color
	{
		private readonly CGColor color;

		public Color(CGColor color)
		{
			this.color = color;
		}

		public NSColor AsNSColor
		{
			get { return NSColor.FromCGColor(this.color); }
		}
	}
}
