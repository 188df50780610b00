using System;

namespace BackupScheduler
{
	/// <summary>
	/// Base of the typed lists: holds the number of items in use.
	/// </summary>
	[Serializable]
	public abstract class TypeSafeArrayList
	{
		protected int m_nCount = 0;

		public int Count
		{
			get { return m_nCount; }
		}
	}
}
