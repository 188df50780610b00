using System;
using System.Drawing;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Progress bar drawn in its own colours, solid or in blocks, with an optional text on top.
	/// </summary>
	public class ColorProgressBar : Control
	{
		public enum FillStyles { Solid, Dashed }

		protected Color			m_colorBar			= Color.FromArgb( 128, 255, 255 );
		protected Color			m_colorBorder		= Color.Black;
		protected FillStyles	m_fillStyle			= FillStyles.Solid;
		protected int			m_nMinimum			= 0;
		protected int			m_nMaximum			= 100;
		protected int			m_nValue			= 0;
		protected int			m_nStep				= 1;
		protected string		m_strProgressText	= "";

		public ColorProgressBar()
		{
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

		public FillStyles FillStyle
		{
			get { return m_fillStyle; }
			set { m_fillStyle = value; Invalidate(); }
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
			set { m_nValue = Math.Max( m_nMinimum, Math.Min( m_nMaximum, value ) ); Invalidate(); }
		}

		public int Step
		{
			get { return m_nStep; }
			set { m_nStep = value; }
		}

		public string ProgressText
		{
			get { return m_strProgressText; }
			set { m_strProgressText = ( value == null ) ? "" : value; Invalidate(); }
		}

		#endregion

		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			Rectangle rectInside = new Rectangle( 1, 1, Width - 2, Height - 2 );
			int nRange = m_nMaximum - m_nMinimum;
			int nFill = ( nRange > 0 ) ? (int)( (long)rectInside.Width * ( m_nValue - m_nMinimum ) / nRange ) : 0;

			using ( SolidBrush brushBar = new SolidBrush( m_colorBar ) )
			{
				if ( m_fillStyle == FillStyles.Solid )
				{
					if ( nFill > 0 )
					{
						g.FillRectangle( brushBar, rectInside.X, rectInside.Y, nFill, rectInside.Height );
					}
				}
				else
				{
					// Blocks two thirds of the height wide with a two pixel gap
					int nBlock = Math.Max( 4, rectInside.Height * 2 / 3 );
					for ( int x = rectInside.X + 1; x < rectInside.X + nFill; x += nBlock + 2 )
					{
						g.FillRectangle( brushBar, x, rectInside.Y + 1, Math.Min( nBlock, rectInside.X + nFill - x ), rectInside.Height - 2 );
					}
				}
			}

			using ( Pen penBorder = new Pen( m_colorBorder ) )
			{
				g.DrawRectangle( penBorder, 0, 0, Width - 1, Height - 1 );
			}

			if ( m_strProgressText.Length > 0 )
			{
				using ( SolidBrush brushText = new SolidBrush( ForeColor ) )
				using ( StringFormat format = new StringFormat() )
				{
					format.Alignment     = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					g.DrawString( m_strProgressText, Font, brushText, ClientRectangle, format );
				}
			}
			base.OnPaint( e );
		}
	}
}
