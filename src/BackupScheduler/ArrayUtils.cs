using System;

namespace BackupScheduler
{
	/// <summary>
	/// Array helpers for the typed lists.
	/// </summary>
	public class ArrayUtils
	{
		/// <summary>
		/// Returns a new array of the same element type and nLength items, holding as many of the
		/// old items as fit.
		/// </summary>
		public static Array Resize(Array array, int nLength)
		{
			Array newArray = Array.CreateInstance(array.GetType().GetElementType(), nLength);

			Array.Copy(array, newArray, Math.Min(array.Length, nLength));

			return newArray;
		}
	}
}
