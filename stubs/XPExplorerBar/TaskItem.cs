// Stand-in for the XPExplorerBar library (not on NuGet): a task item, a link-like line of an icon and text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace XPExplorerBar
{
	/// <summary>
	/// A clickable line in an Expando; Click, Text and Tag come from Control. The image is drawn
	/// 16x16 left of the text.
	/// </summary>
	public class TaskItem : Control
	{
		#region object members
		protected Image m_image = null;
		#endregion

		#region constructor
		public TaskItem()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			ForeColor = Color.Navy;
			Cursor = Cursors.Hand;
		}
		#endregion

		#region properties
		public Image Image
		{
			get { return m_image; }
			set { m_image = value; Invalidate(); }
		}
		#endregion

		#region painting
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_image != null)
			{
				e.Graphics.DrawImage(m_image, 0, (Height - 16) / 2, 16, 16);
			}
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(20, 0, Width - 20, Height), ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}
		#endregion
	}
}
