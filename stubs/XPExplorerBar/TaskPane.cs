// Stand-in for the XPExplorerBar library (not on NuGet): the task pane that stacks expandos.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace XPExplorerBar
{
	/// <summary>
	/// Lays its expandos out top to bottom, 12 pixels apart and from the edges, as wide as the
	/// pane. A custom theme is only recorded: the stand-in draws one black and white look.
	/// </summary>
	public class TaskPane : Panel, ISupportInitialize
	{
		#region object members
		protected const int		kMARGIN = 12;
		protected string		m_strCustomTheme = "";
		protected ExpandoCollection m_expandos = null;
		#endregion

		#region expando collection
		public class ExpandoCollection : Collection<Expando>
		{
			private TaskPane m_owner;

			public ExpandoCollection(TaskPane owner)
			{
				m_owner = owner;
			}

			public void AddRange(Expando[] expandos)
			{
				foreach (Expando expando in expandos)
				{
					Add(expando);
				}
			}

			protected override void InsertItem(int nIndex, Expando expando)
			{
				base.InsertItem(nIndex, expando);
				m_owner.Controls.Add(expando);
			}
		}
		#endregion

		#region constructor
		public TaskPane()
		{
			m_expandos = new ExpandoCollection(this);
			BackColor = Color.Gray;
		}
		#endregion

		#region properties
		public ExpandoCollection Expandos
		{
			get { return m_expandos; }
		}
		#endregion

		#region interface
		public void UseCustomTheme(string strPath)
		{
			m_strCustomTheme = strPath;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			PerformLayout();
		}
		#endregion

		#region layout
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			int nY = kMARGIN + AutoScrollPosition.Y;

			foreach (Expando expando in m_expandos)
			{
				expando.SetBounds(kMARGIN, nY, ClientSize.Width - 2 * kMARGIN, expando.Height);
				nY += expando.Height + kMARGIN;
			}
		}
		#endregion
	}
}
