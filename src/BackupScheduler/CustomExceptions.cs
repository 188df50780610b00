/*
 * Formats a message naming the type and both schema numbers, then throws it whenever a serialized
 * schema number is newer than supported.
 */
using System;

namespace BackupScheduler
{
	public class CustomExceptions
	{
		public static void ThrowSchemaException(Type type, int nSchemaNumber, int nCurrentSchemaNumber)
		{
			String strExceptionMessage = "";
			strExceptionMessage = String.Format("Attempt made to deserialize an object of type {0} with a higher schema number ({1}) than the schema number it currently understands ({2}).",
				type.ToString(), nSchemaNumber.ToString(), nCurrentSchemaNumber.ToString());
			// Thrown as a base Exception, so handlers cannot catch it by a distinct type.
			throw new Exception(strExceptionMessage);
		}
	}
}
