/*
 * Base item for a list that its owner paints: it holds colours, a font name and a tag, offers a
 * PaintButton hook that draws nothing by default, and passes the owner's clicks through
 * InvokeClick and InvokeDoubleClick to the overridable OnClick and OnDoubleClick. Those raise
 * Click and DoubleClick when a handler is set.
 */
namespace ZenroLin.Mobile.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class ParentDrawnListItem
	{
		public ParentDrawnListItem()
		{
			BackColor = Color.Black; // CF has no alpha: an unset (Empty) colour drew black, here transparent
		}

		public Color BackColor { get; set; }

		public Color ForeColor { get; set; }

		public string FontName { get; set; }

		public object Tag { get; set; }

		internal virtual void PaintButton(Graphics graphics, Rectangle dRect, float xScale, float yScale, bool selected)
		{
		}

		protected virtual void OnClick(object sender, MouseEventArgs e)
		{
			if (Click != null)
			{
				Click(sender, e);
			}
		}

		protected virtual void OnDoubleClick(object sender, EventArgs e)
		{
			if (DoubleClick != null)
			{
				DoubleClick(sender, e);
			}
		}

		internal void InvokeClick(object sender, MouseEventArgs e)
		{
			this.OnClick(sender, e);
		}

		internal void InvokeDoubleClick(object sender, MouseEventArgs e)
		{
			this.OnDoubleClick(sender, e);
		}

		/// <summary>
		/// Plain public delegate fields, not events, so callers may assign, replace or invoke them
		/// directly; null means no handler.
		/// </summary>
		public EventHandler Click;

		public EventHandler DoubleClick;
	}
}
