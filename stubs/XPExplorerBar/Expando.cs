// Stand-in for the XPExplorerBar library (not on NuGet): an expando, a titled box of task items.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace XPExplorerBar
{
	/// <summary>
	/// A title bar (TitleImage and Text) over its items, one per line. It does not collapse, so
	/// Animate is only kept; with AutoLayout it lays out its items and sets ExpandedHeight to fit
	/// them. Its height is ExpandedHeight.
	/// </summary>
	public class Expando : Control, ISupportInitialize
	{
		#region object members
		protected const int	kTITLEHEIGHT = 24;
		protected const int	kITEMHEIGHT = 20;
		protected bool		m_bAnimate = false;
		protected bool		m_bAutoLayout = false;
		protected int		m_nExpandedHeight = 100;
		protected Image		m_imageTitle = null;
		protected ItemCollection m_items = null;
		#endregion

		#region item collection
		public class ItemCollection : Collection<TaskItem>
		{
			private Expando m_owner;

			public ItemCollection(Expando owner)
			{
				m_owner = owner;
			}

			protected override void InsertItem(int nIndex, TaskItem item)
			{
				base.InsertItem(nIndex, item);
				m_owner.Controls.Add(item);
			}
		}
		#endregion

		#region constructor
		public Expando()
		{
			m_items = new ItemCollection(this);
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = Color.White;
		}
		#endregion

		#region properties
		public bool Animate
		{
			get { return m_bAnimate; }
			set { m_bAnimate = value; }
		}

		public bool AutoLayout
		{
			get { return m_bAutoLayout; }
			set { m_bAutoLayout = value; PerformLayout(); }
		}

		public int ExpandedHeight
		{
			get { return m_nExpandedHeight; }
			set { m_nExpandedHeight = value; Height = value; }
		}

		public Image TitleImage
		{
			get { return m_imageTitle; }
			set { m_imageTitle = value; Invalidate(); }
		}

		public ItemCollection Items
		{
			get { return m_items; }
		}
		#endregion

		#region ISupportInitialize
		public void BeginInit()
		{
		}

		public void EndInit()
		{
			PerformLayout();
		}
		#endregion

		#region layout and painting
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			if (m_bAutoLayout)
			{
				int nY = kTITLEHEIGHT + 2;

				foreach (TaskItem item in m_items)
				{
					item.SetBounds(8, nY, Width - 16, kITEMHEIGHT);
					nY += kITEMHEIGHT;
				}
				m_nExpandedHeight = nY + 2;
			}
			Height = m_nExpandedHeight;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rectTitle = new Rectangle(0, 0, Width, kTITLEHEIGHT);
			int nTextX = 6;

			e.Graphics.FillRectangle(Brushes.Black, rectTitle);
			if (m_imageTitle != null)
			{
				e.Graphics.DrawImage(m_imageTitle, 3, 2, kTITLEHEIGHT - 4, kTITLEHEIGHT - 4);
				nTextX = kTITLEHEIGHT + 2;
			}
			using (Font font = new Font(Font, FontStyle.Bold))
			{
				TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(nTextX, 0, Width - nTextX, kTITLEHEIGHT), Color.White,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			}
			e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
		}
		#endregion
	}
}
