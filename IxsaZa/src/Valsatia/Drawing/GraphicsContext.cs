using System;
using AppKit;
using CoreGraphics;

namespace Valsatia.Drawing
{
	/// <summary>
	/// The native context and the size of the surface that paint handlers draw on, for the length
	/// of one paint.
	/// </summary>
	public class GraphicsContext : IDisposable
	{
		private NSGraphicsContext context;
		private readonly CGSize size;

		public GraphicsContext(NSGraphicsContext context, CGSize size)
		{
			this.context = context;
			this.size = size;
		}

		public NSGraphicsContext Context
		{
			get { return this.context; }
		}

		public CGSize Size
		{
			get { return this.size; }
		}

		public void Dispose()
		{
			this.context = null;
		}
	}
}
