using System.Windows.Forms;
using System.Drawing;
namespace BackupScheduler
{
	// common interface class for custom listview grid
	// and normal listview grid target
	public interface IListViewTarget
	{
		/// <summary>
		/// bAllowSorting is passed by ref so the target can set it.
		/// </summary>
		CustomListViewColumnInfoArrayList GetColumnDetails(int nListWidth,
			ref bool bAllowSorting);

		int GetNumRows();
		string GetListValue(int nRow, int nCol);
		object GetListTag(int nRow);
		Font GetListItemFont(int nRow);
	}
}
