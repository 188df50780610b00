/*
 * Stores DirectoryInformation references in a doubling array with a count inherited from the base
 * list, and exposes them both as a collection and as rows for a CustomListView. Each row is one
 * item: its folder, Yes or No for recursion, and the sorted include and exclude extensions. The
 * item itself is the row tag, so the selection can be restored by reference.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// Typed list of DirectoryInformation (nulls allowed), in the pattern of StringArrayList. It
	/// also feeds the profile dialog's folder list.
	/// </summary>
	[Serializable]
	public class DirectoryInformationArrayList : TypeSafeArrayList, IEnumerable, IListViewTarget
	{
		#region Member variables

		private const int				kINITIALCAPACITY = 16;
		private DirectoryInformation[]	m_dirInfoArray = new DirectoryInformation[kINITIALCAPACITY];

		#endregion

		#region Methods

		public DirectoryInformation this[int nIndex]
		{
			get
			{
				if((nIndex < 0) || (nIndex >= m_nCount))
				{
					throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
				}
				return m_dirInfoArray[nIndex];
			}
		}

		/// <summary>
		/// A new list holding a copy of every item; an item listed several times is copied once
		/// and the copy listed at the same places.
		/// </summary>
		public DirectoryInformationArrayList Clone()
		{
			DirectoryInformationArrayList list = new DirectoryInformationArrayList();
			// Maps each original to its copy. Keys compare by object identity, since
			// DirectoryInformation does not override Equals, so the same object seen twice reuses
			// its first copy.
			Hashtable copies = new Hashtable();

			foreach(DirectoryInformation dirInfo in this)
			{
				if((dirInfo != null) && !copies.ContainsKey(dirInfo))
				{
					copies.Add(dirInfo, dirInfo.Clone());
				}
				list.Add((dirInfo == null) ? null : (DirectoryInformation)copies[dirInfo]);
			}

			return list;
		}

		public void Add(DirectoryInformation dirInfo)
		{
			if(m_nCount == m_dirInfoArray.Length)
			{
				// Doubles capacity when the array is full: the seventeenth Add grows 16 slots to
				// 32.
				m_dirInfoArray = (DirectoryInformation[])ArrayUtils.Resize(m_dirInfoArray, m_dirInfoArray.Length * 2);
			}
			m_dirInfoArray[m_nCount] = dirInfo;
			m_nCount++;
		}

		public void RemoveAt(int nIndex)
		{
			if((nIndex < 0) || (nIndex >= m_nCount))
			{
				throw(new ArgumentOutOfRangeException("nIndex", nIndex, "Index was out of range.  Must be non-negative and less than the size of the collection."));
			}
			// Shifts the later items down one place; removing index 1 of 4 moves items 2 and 3 to
			// places 1 and 2.
			Array.Copy(m_dirInfoArray, nIndex + 1, m_dirInfoArray, nIndex, m_nCount - nIndex - 1);
			m_nCount--;
			// Clears the freed last slot so the list no longer holds the removed reference.
			m_dirInfoArray[m_nCount] = null;
		}

		/// <summary>
		/// Index of the first item that is this very object, or -1.
		/// </summary>
		public int IndexOf(DirectoryInformation dirInfo)
		{
			for(int ix = 0; ix < m_nCount; ix++)
			{
				if(m_dirInfoArray[ix] == dirInfo)
				{
					return ix;
				}
			}

			return -1;
		}

		public void Clear()
		{
			m_nCount = 0;
			// Keeps the capacity but drops every old reference.
			m_dirInfoArray = new DirectoryInformation[m_dirInfoArray.Length];
		}

		public IEnumerator GetEnumerator()
		{
			return new DirectoryInformationArrayListEnumerator(this);
		}

		[Serializable]
		public class DirectoryInformationArrayListEnumerator : IEnumerator
		{
			private DirectoryInformationArrayList	m_Collection;
			/// <summary>
			/// Starts before the first item, so Current throws until MoveNext has run.
			/// </summary>
			private int								m_nIndex = -1;

			public DirectoryInformationArrayListEnumerator(DirectoryInformationArrayList collection)
			{
				m_Collection = collection;
			}

			public object Current
			{
				get { return m_Collection[m_nIndex]; }
			}

			public bool MoveNext()
			{
				m_nIndex++;

				// Reads the live list, so items added or removed during enumeration change what is
				// visited.
				return m_nIndex < m_Collection.Count;
			}

			public void Reset()
			{
				m_nIndex = -1;
			}
		}

		#endregion

		#region IListViewTarget Members

		public CustomListViewColumnInfoArrayList GetColumnDetails(int nListWidth, ref bool bAllowSorting)
		{
			CustomListViewColumnInfoArrayList arrayColumnInfo = new CustomListViewColumnInfoArrayList();
			// Eighths of the width: folder 4, recursive 1, include 1.5, exclude 1.5.
			int nUnit = nListWidth / 8;

			// Every column holds text, so all of them sort as strings, including the Yes/No
			// column.
			bAllowSorting = true;

			// With a 400-pixel list the unit is 50, giving widths of 200, 50, 75 and 75. A width
			// not divisible by 8 leaves the remainder unused, and an odd unit loses a pixel in
			// each halved column.
			arrayColumnInfo.Add(new CustomListViewColumnInfo("Directory", 4 * nUnit, HorizontalAlignment.Left, typeof(System.String)));
			arrayColumnInfo.Add(new CustomListViewColumnInfo("Recursive", nUnit, HorizontalAlignment.Left, typeof(System.String)));
			arrayColumnInfo.Add(new CustomListViewColumnInfo("Include Extensions", 3 * nUnit / 2, HorizontalAlignment.Left, typeof(System.String)));
			arrayColumnInfo.Add(new CustomListViewColumnInfo("Exclude Extensions", 3 * nUnit / 2, HorizontalAlignment.Left, typeof(System.String)));

			return arrayColumnInfo;
		}

		public int GetNumRows()
		{
			return m_nCount;
		}

		public string GetListValue(int nRow, int nCol)
		{
			string strItem = "";
			// Going through GetListTag makes a row out of range, or a null item, yield empty text
			// in every column.
			DirectoryInformation dirInfo = (DirectoryInformation)GetListTag(nRow);

			if(dirInfo != null)
			{
				switch(nCol)
				{
					case 0:
						strItem = dirInfo.Directory;
						break;
					case 1:
						strItem = dirInfo.Recursive ? "Yes" : "No";
						break;
					case 2:
						strItem = DirectoryInformation.GetExtensionsString(dirInfo.IncludeExtensionsMap);
						break;
					case 3:
						strItem = DirectoryInformation.GetExtensionsString(dirInfo.ExcludeExtensionsMap);
						break;
				}
			}

			return strItem;
		}

		/// <summary>
		/// The row's DirectoryInformation, or null for a row out of range.
		/// </summary>
		public object GetListTag(int nRow)
		{
			return ((nRow >= 0) && (nRow < m_nCount)) ? m_dirInfoArray[nRow] : null;
		}

		public Font GetListItemFont(int nRow)
		{
			return new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
		}

		#endregion
	}
}
