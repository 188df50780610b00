/*
 * Describes one list view column as a fixed set of header text, width, alignment and sort type.
 * These descriptions are collected in a growable typed list that CustomListView reads by index and
 * enumerates when it builds its headers.
 */
#region Using Directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// One column of a CustomListView: header text, width, alignment and the type its values sort
	/// as.
	/// </summary>
	public class CustomListViewColumnInfo
	{
		#region Member variables

		protected string				m_strName;
		protected int					m_nWidth;
		protected HorizontalAlignment	m_Alignment;
		protected Type					m_Type;

		#endregion

		public CustomListViewColumnInfo(string strName, int nWidth, HorizontalAlignment alignment, Type type)
		{
			m_strName = strName;
			m_nWidth = nWidth;
			m_Alignment = alignment;
			m_Type = type;
		}

		#region Properties

		public string Name
		{
			get { return m_strName; }
		}

		public int Width
		{
			get { return m_nWidth; }
		}

		public HorizontalAlignment Alignment
		{
			get { return m_Alignment; }
		}

		public Type Type
		{
			get { return m_Type; }
		}

		#endregion
	}

	/// <summary>
	/// Typed list of CustomListViewColumnInfo.
	/// </summary>
	public class CustomListViewColumnInfoArrayList : TypeSafeArrayList, IEnumerable
	{
		private CustomListViewColumnInfo[] m_columnArray = new CustomListViewColumnInfo[8];

		public CustomListViewColumnInfo this[int nIndex]
		{
			get
			{
				// Bounds are checked against the count, not the array length, so unused spare
				// slots are never returned.
				if((nIndex < 0) || (nIndex >= m_nCount))
				{
					throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
				}
				return m_columnArray[nIndex];
			}
		}

		public void Add(CustomListViewColumnInfo columnInfo)
		{
			if(m_nCount == m_columnArray.Length)
			{
				// Capacity doubles when the array is full: the ninth Add grows it from 8 to 16
				// slots.
				m_columnArray = (CustomListViewColumnInfo[])ArrayUtils.Resize(m_columnArray, m_columnArray.Length * 2);
			}
			m_columnArray[m_nCount] = columnInfo;
			m_nCount++;
		}

		/// <summary>
		/// The first Count items in order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Enumerating a copy of the used slots skips the spare capacity and is unaffected by
			// Adds made while looping.
			CustomListViewColumnInfo[] columns = new CustomListViewColumnInfo[m_nCount];

			Array.Copy(m_columnArray, columns, m_nCount);

			return columns.GetEnumerator();
		}
	}
}
