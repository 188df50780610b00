// Stand-in for the Internet Explorer interop (SHDocVw): the ExecWB command and option values.
namespace SHDocVw
{
	public enum OLECMDID
	{
		OLECMDID_PRINT = 6,
		OLECMDID_PRINTPREVIEW = 7
	}

	public enum OLECMDEXECOPT
	{
		OLECMDEXECOPT_PROMPTUSER = 1
	}
}
