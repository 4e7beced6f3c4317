/*
 * Shows fixed text with a borderless, transparent, non-editable and non-selectable NSTextField,
 * exposing its caption, alignment, enabled state, selectability and tooltip as properties.
 */
using AppKit;
using CoreGraphics;

namespace IxsaZa
{
	public class Label : Control
	{
		public Label(float x, float y, float width, float height)
		{
			this.Handle = new NSTextField(new CGRect(x, y, width, height))
			{
				Bezeled = false,
				DrawsBackground = false,
				Editable = false,
				Selectable = false
			};
		}

		public string Caption
		{
			get
			{
				return ((NSTextField)this.Handle).StringValue;
			}
			set
			{
				((NSTextField)this.Handle).StringValue = value;
			}
		}

		public TextAlignment Alignment
		{
			get { return (TextAlignment)((NSTextField)this.Handle).Alignment; }
			// The cast assumes TextAlignment uses the same numeric values as NSTextAlignment.
			set { ((NSTextField)this.Handle).Alignment = (NSTextAlignment)value; }
		}

		public bool Enabled
		{
			get
			{
				return ((NSTextField)this.Handle).Enabled;
			}
			set
			{
				((NSTextField)this.Handle).Enabled = value;
			}
		}

		/// <summary>
		/// This starts false from the constructor. Turning it on lets the user select and copy the
		/// text, while the field stays non-editable.
		/// </summary>
		public bool Selectable
		{
			get
			{
				return ((NSTextField)this.Handle).Selectable;
			}
			set
			{
				((NSTextField)this.Handle).Selectable = value;
			}
		}

		public string ToolTip
		{
			get { return ((NSTextField)this.Handle).ToolTip; }
			set { ((NSTextField)this.Handle).ToolTip = value; }
		}
	}
}
