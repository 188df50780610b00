using System;

namespace BackupScheduler
{
	/// <summary>
	/// A "null" DateTime is DateTime.MinValue.
	/// </summary>
	public class DateTimeUtils
	{
		public static bool IsNull(DateTime dt)
		{
			return dt == DateTime.MinValue;
		}

		public static void SetToNull(ref DateTime dt)
		{
			dt = DateTime.MinValue;
		}
	}
}
