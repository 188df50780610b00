/*
 * Fills a details list view from an IListViewTarget: OnUpdate asks the target for column details
 * and a row count, then for each row's cell texts, tag and font, and rebuilds the items. Sorting
 * is on only when the target allows it. The chosen column and direction are kept across refills
 * and applied by ItemComparer, which reads cell text as the column's declared type. Rows are
 * identified by their tag, which is how the selection survives a refill.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Details list view filled from an IListViewTarget; a column header click sorts by that column's type.
	/// </summary>
	public class CustomListView : ListView
	{
		public enum ListViewIDs { eConfigurationList, eSourceFiles, eSourceDirs }

		protected ListViewIDs						m_ID						= ListViewIDs.eConfigurationList;
		protected IListViewTarget					m_target					= null;
		protected bool								m_bMaintainSelectionOnFill	= false;
		protected bool								m_bAllowSorting				= false;
		protected CustomListViewColumnInfoArrayList	m_columnInfo				= null;
		protected int								m_nSortColumn				= -1;
		protected bool								m_bSortAscending			= true;

		#region Properties

		public ListViewIDs ID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}

		public IListViewTarget Target
		{
			get { return m_target; }
			set { m_target = value; }
		}

		public bool MaintainSelectionOnFill
		{
			get { return m_bMaintainSelectionOnFill; }
			set { m_bMaintainSelectionOnFill = value; }
		}

		#endregion

		#region Filling and selection

		/// <summary>
		/// Refills columns and rows from the target.
		/// </summary>
		public void OnUpdate()
		{
			// The tag is captured before Items.Clear, since the selection is lost once the rows
			// go.
			object selectedTag = m_bMaintainSelectionOnFill ? GetSelectedTag() : null;

			BeginUpdate();
			try
			{
				// Removing the sorter first keeps each Add from re-sorting; it is set again after
				// the fill, which sorts once.
				ListViewItemSorter = null;
				Items.Clear();
				if ( m_target != null )
				{
					// The target reports through the ref flag, so resetting it first means a
					// target that leaves it untouched turns sorting off.
					m_bAllowSorting = false;
					m_columnInfo = m_target.GetColumnDetails( ClientSize.Width, ref m_bAllowSorting );

					// Columns are rebuilt only when their number changes, so widths the user set stay
					if ( Columns.Count != m_columnInfo.Count )
					{
						Columns.Clear();
						foreach ( CustomListViewColumnInfo info in m_columnInfo )
						{
							Columns.Add( info.Name, info.Width, info.Alignment );
						}
					}

					int nRows = m_target.GetNumRows();
					for ( int nRow = 0; nRow < nRows; nRow++ )
					{
						ListViewItem item = new ListViewItem( m_target.GetListValue( nRow, 0 ) );
						for ( int nCol = 1; nCol < m_columnInfo.Count; nCol++ )
						{
							item.SubItems.Add( m_target.GetListValue( nRow, nCol ) );
						}
						item.Tag  = m_target.GetListTag( nRow );
						item.Font = m_target.GetListItemFont( nRow );
						Items.Add( item );
					}

					if ( m_bAllowSorting == true && m_nSortColumn >= 0 && m_nSortColumn < m_columnInfo.Count )
					{
						// Reapplies the last column and direction chosen by a header click, as
						// long as that column still exists.
						ListViewItemSorter = new ItemComparer( m_nSortColumn, m_columnInfo[m_nSortColumn].Type, m_bSortAscending );
					}
				}
			}
			catch ( Exception e )
			{
				if ( MainForm.GetTraceSwitch().TraceError )
				{
					Trace.WriteLine( e.Message + e.StackTrace );
				}
			}
			finally
			{
				// Runs even after a traced exception, so the list is not left frozen by
				// BeginUpdate.
				EndUpdate();
			}

			// Restores the selection only if a row with an equal tag is still there; otherwise
			// nothing is selected.
			if ( selectedTag != null )
			{
				SelectRowByTag( selectedTag );
			}
		}

		public bool SelectRowByTag( object tag )
		{
			foreach ( ListViewItem item in Items )
			{
				if ( tag != null && tag.Equals( item.Tag ) )
				{
					return( SelectRowByIndex( item.Index ) );
				}
			}
			return( false );
		}

		public bool SelectRowByIndex( int nIndex )
		{
			if ( nIndex < 0 || nIndex >= Items.Count )
			{
				return( false );
			}
			// Clearing first leaves exactly one selected row, and EnsureVisible scrolls it into
			// view.
			SelectedItems.Clear();
			Items[nIndex].Selected = true;
			Items[nIndex].Focused  = true;
			Items[nIndex].EnsureVisible();
			return( true );
		}

		public object GetSelectedTag()
		{
			return( SelectedItems.Count > 0 ? SelectedItems[0].Tag : null );
		}

		#endregion

		#region Sorting

		protected override void OnColumnClick( ColumnClickEventArgs e )
		{
			base.OnColumnClick( e );
			// Clicks are ignored until an OnUpdate has set the column info and allowed sorting.
			if ( m_bAllowSorting == true && m_columnInfo != null && e.Column < m_columnInfo.Count )
			{
				// A second click on the same column reverses the order
				m_bSortAscending = ( e.Column == m_nSortColumn ) ? !m_bSortAscending : true;
				m_nSortColumn    = e.Column;
				// Assigning a new comparer makes the list sort itself at once.
				ListViewItemSorter = new ItemComparer( m_nSortColumn, m_columnInfo[m_nSortColumn].Type, m_bSortAscending );
			}
		}

		/// <summary>
		/// Compares rows by the text of one column read as its declared type.
		/// </summary>
		protected class ItemComparer : IComparer
		{
			protected int	m_nColumn;
			protected Type	m_type;
			protected bool	m_bAscending;

			public ItemComparer( int nColumn, Type type, bool bAscending )
			{
				m_nColumn    = nColumn;
				m_type       = type;
				m_bAscending = bAscending;
			}

			public int Compare( object x, object y )
			{
				string strX = GetText( (ListViewItem)x );
				string strY = GetText( (ListViewItem)y );
				int nResult;

				if ( m_type == typeof(DateTime) )
				{
					// Both sides go through the same parser, so unparsable cells compare equal to
					// each other at MinValue.
					nResult = ToDateTime( strX ).CompareTo( ToDateTime( strY ) );
				}
				else if ( m_type == typeof(Int32) )
				{
					nResult = ToInt32( strX ).CompareTo( ToInt32( strY ) );
				}
				else
				{
					nResult = string.Compare( strX, strY, true, CultureInfo.CurrentCulture );
				}
				// Descending order is the ascending result negated.
				return( m_bAscending ? nResult : -nResult );
			}

			protected string GetText( ListViewItem item )
			{
				// A row lacking this column compares as empty text, so it sorts with the
				// unparsable values.
				return( m_nColumn < item.SubItems.Count ? item.SubItems[m_nColumn].Text : "" );
			}

			// "Never" (or any text that is no date) sorts first
			protected static DateTime ToDateTime( string strText )
			{
				DateTime dt;
				if ( DateTime.TryParseExact( strText, "ddd d MMM yyyy HH:mm:00", CultureInfo.CurrentCulture, DateTimeStyles.None, out dt ) == false )
				{
					dt = DateTime.MinValue;
				}
				return( dt );
			}

			// "n/a" (or any text that is no number) sorts first
			protected static int ToInt32( string strText )
			{
				int n;
				if ( int.TryParse( strText, NumberStyles.Integer, CultureInfo.CurrentCulture, out n ) == false )
				{
					n = int.MinValue;
				}
				return( n );
			}
		}

		#endregion
	}
}
