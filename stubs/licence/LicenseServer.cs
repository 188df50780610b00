// Stand-in for the vendor's licence server, which checks purchased licence keys. The server
// cannot be reached here, so this stand-in refuses every key.
namespace BackupScheduler
{
	public class LicenseServer
	{
		/// <summary>
		/// True when the server accepts strKey as a purchased licence key: never, here.
		/// </summary>
		public static bool CheckKey(string strKey)
		{
			return false;
		}
	}
}
