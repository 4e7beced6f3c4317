// Stand-in for macOS's CoreGraphics, as bound for C#: the geometry and colour values that the
// project passes around.
using System.Runtime.InteropServices;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public CGPoint(nfloat x, nfloat y)
		{
			this.X = x;
			this.Y = y;
		}

		public nfloat X { get; set; }
		public nfloat Y { get; set; }
	}

	public struct CGSize
	{
		public CGSize(nfloat width, nfloat height)
		{
			this.Width = width;
			this.Height = height;
		}

		public nfloat Width { get; set; }
		public nfloat Height { get; set; }
	}

	/// <summary>
	/// Laid out as the native struct (x, y, width, height), so it crosses to C by value.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CGRect
	{
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
		{
			this.X = x;
			this.Y = y;
			this.Width = width;
			this.Height = height;
		}

		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }

		public nfloat Left => this.X;
		public nfloat Top => this.Y;
		public CGSize Size => new CGSize(this.Width, this.Height);

		public nfloat GetMinX()
		{
			return this.X;
		}

		public nfloat GetMinY()
		{
			return this.Y;
		}

		public bool Contains(CGPoint point)
		{
			return point.X >= this.X && point.X < this.X + this.Width && point.Y >= this.Y && point.Y < this.Y + this.Height;
		}

		public override string ToString()
		{
			return $"({this.X},{this.Y},{this.Width},{this.Height})";
		}
	}

	/// <summary>
	/// Nothing draws, so nothing reads a colour's components: a colour is its identity.
	/// </summary>
	public class CGColor
	{
		public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
		}
	}
}
