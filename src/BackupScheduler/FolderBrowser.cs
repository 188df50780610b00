using System;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Asks the user for a folder, starting at Selection, with Title as the prompt.
	/// </summary>
	public class FolderBrowser
	{
		protected Control	m_owner			= null;
		protected string	m_strTitle		= "";
		protected string	m_strSelection	= "";

		public FolderBrowser( Control owner )
		{
			m_owner = owner;
		}

		public string Title
		{
			get { return m_strTitle; }
			set { m_strTitle = value; }
		}

		public string Selection
		{
			get { return m_strSelection; }
			set { m_strSelection = value; }
		}

		/// <summary>
		/// True when the user chose a folder; Selection then holds it.
		/// </summary>
		public bool BrowseForFolder()
		{
			bool bChosen = false;

			using ( FolderBrowserDialog dlg = new FolderBrowserDialog() )
			{
				dlg.Description  = m_strTitle;
				dlg.SelectedPath = m_strSelection;
				if ( dlg.ShowDialog( m_owner ) == DialogResult.OK )
				{
					m_strSelection = dlg.SelectedPath;
					bChosen = true;
				}
			}
			return( bChosen );
		}
	}
}
