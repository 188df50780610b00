/*
 * Paints a left-to-right gradient as the label background and leaves text drawing to Label;
 * changing either colour invalidates the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Label with a horizontal gradient from BeginColor to EndColor behind its text.
	/// </summary>
	public class GradientLabel : Label
	{
		protected Color m_colorBegin = SystemColors.Control;
		protected Color m_colorEnd   = SystemColors.Window;

		public Color BeginColor
		{
			get { return m_colorBegin; }
			set { m_colorBegin = value; Invalidate(); }
		}

		public Color EndColor
		{
			get { return m_colorEnd; }
			set { m_colorEnd = value; Invalidate(); }
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			// LinearGradientBrush throws for an empty rectangle, so a zero-sized label paints
			// nothing. The base background painting is skipped, so the gradient replaces
			// BackColor.
			if ( ClientRectangle.Width > 0 && ClientRectangle.Height > 0 )
			{
				using ( LinearGradientBrush brush = new LinearGradientBrush( ClientRectangle, m_colorBegin, m_colorEnd, LinearGradientMode.Horizontal ) )
				{
					e.Graphics.FillRectangle( brush, ClientRectangle );
				}
			}
		}
	}
}
