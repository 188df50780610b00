/*
 * Paints a bordered bar whose filled width is proportional to Value's place between Minimum and
 * Maximum. Every colour or value setter invalidates the control, so it repaints with the new
 * state, and Minimum and Maximum re-clamp the current value when they change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Progress bar drawn in its own colours.
	/// </summary>
	public class ColorProgressBar : Control
	{
		public enum FillStyles { Solid, Dashed }

		protected Color			m_colorBar			= Color.FromArgb( 128, 255, 255 );
		protected Color			m_colorBorder		= Color.Black;
		protected int			m_nMinimum			= 0;
		protected int			m_nMaximum			= 100;
		protected int			m_nValue			= 0;

		public ColorProgressBar()
		{
			// Double buffering with all painting done in WM_PAINT keeps the bar from flickering,
			// and ResizeRedraw repaints the whole bar when its size changes.
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true );
		}

		#region Properties

		public Color BarColor
		{
			get { return m_colorBar; }
			set { m_colorBar = value; Invalidate(); }
		}

		public Color BorderColor
		{
			get { return m_colorBorder; }
			set { m_colorBorder = value; Invalidate(); }
		}

		public int Minimum
		{
			get { return m_nMinimum; }
			set { m_nMinimum = value; Value = m_nValue; }
		}

		public int Maximum
		{
			get { return m_nMaximum; }
			set { m_nMaximum = value; Value = m_nValue; }
		}

		/// <summary>
		/// Kept within Minimum and Maximum.
		/// </summary>
		public int Value
		{
			get { return m_nValue; }
			// If Minimum exceeds Maximum, the outer Max wins and Value becomes Minimum.
			set { m_nValue = Math.Max( m_nMinimum, Math.Min( m_nMaximum, value ) ); Invalidate(); }
		}

		/// <summary>
		/// The designer code sets these three; the bar is always drawn solid, with no text, and
		/// nothing reads the step.
		/// </summary>
		public FillStyles FillStyle
		{
			set { }
		}

		public int Step
		{
			set { }
		}

		public string ProgressText
		{
			set { }
		}

		#endregion

		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			Rectangle rectInside = new Rectangle( 1, 1, Width - 2, Height - 2 );
			int nRange = m_nMaximum - m_nMinimum;
			// For example, a width of 102 gives an inner width of 100; with a range of 0 to 200
			// and a value of 50, the fill is 100 * 50 / 200 = 25 pixels. The long cast keeps the
			// product from overflowing, and an empty range draws no fill.
			int nFill = ( nRange > 0 ) ? (int)( (long)rectInside.Width * ( m_nValue - m_nMinimum ) / nRange ) : 0;

			if ( nFill > 0 )
			{
				using ( SolidBrush brushBar = new SolidBrush( m_colorBar ) )
				{
					g.FillRectangle( brushBar, rectInside.X, rectInside.Y, nFill, rectInside.Height );
				}
			}

			using ( Pen penBorder = new Pen( m_colorBorder ) )
			{
				g.DrawRectangle( penBorder, 0, 0, Width - 1, Height - 1 );
			}
			base.OnPaint( e );
		}
	}
}
