namespace BackupScheduler {
    using System;
    using System.Windows.Forms;
    using System.Text;
    using System.IO;

	public class BackupManager
	{
        protected MainForm m_frmMain = null;

		protected StringArrayList m_strBackupFiles = new StringArrayList();

        protected bool m_bEnabled = true;
        public bool Enabled
        {
            get { return m_bEnabled; }
            set { m_bEnabled = value; }
        }

        protected bool m_bRunning = false;
        public bool Running
        {
            get { return m_bRunning; }
            set { m_bRunning = value; }
        }

        protected bool m_bCheckingSchedules = false;
        public bool CheckingSchedules
        {
            get { return m_bCheckingSchedules; }
        }

		public BackupManager( MainForm form )
		{
            m_frmMain = form;
		}
		
        /// <summary>
        /// Initialize a BackupManager.
        /// </summary>
        /// <returns>Returns true for success, false on failure</returns>
		public bool Initialize()
		{
            bool bRetVal = false;

            return bRetVal;
		}

        /// <summary>
        /// Checks which configurations have backups due, and executes them.
        /// </summary>
        /// <param name="mainForm">The MainForm that owns us.  Used to disable the form while a backup is running, so that the user cannot do anything to confuse the system</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool CheckSchedules( MainForm mainForm )
        {
            bool bRetVal = false;
			bool bSuccess = false;
            ConfigurationData configData = null;
            ConfigurationItem configItem = null;
			int iItem = 0;
			// dtNow is taken once before the loop, so every profile run in this pass records the
			// same LastBackedUpTime even if earlier backups take a long time.
			DateTime dtNow = System.DateTime.Now;
			string strMailSubject = "";
			string strMailMessage = "";
            string strError = "";
            string strSuccess = "";
            bool bAborted = false;

            try
            {
                m_bCheckingSchedules = true;
                configData = m_frmMain.GetConfigurationData();

                if ( configData != null )
                {
                    // GetNextConfiguration advances iItem through the ref parameter and returns
                    // null after the last profile. iItem must start at 0 for the walk to begin at
                    // the first configuration.
                    while( ( configItem = configData.GetNextConfiguration(ref iItem) ) != null )
                    {
                        if ( configItem.Enabled && configItem.BackupDue() )
                        {
                            // The return value reports that at least one backup was due and
                            // attempted, not that it succeeded. The finally block relies on this
                            // to bring the form to the front only after a run.
                            bRetVal = true;

                            this.Running = true;

                            // Disable the form while a backup is running
                            mainForm.Enabled = false;

                            if ( configItem.IsRevolvingBackup )
                            {
                                // Rev backup
                                bSuccess = DoRevolvingBackup( configItem, ref bAborted, ref strSuccess, ref strError );
                            }
							else if ( configItem.DestinationTypeProperty == ConfigurationItem.DestinationType.eDirectory )
							{
								// Normal backup to folder
								bSuccess = DoBackupToDir( configItem, ref bAborted, ref strSuccess, ref strError );
							}
							else
							{
								// Normal backup to zip
								bSuccess = DoBackupToZipFile( configItem, "", ref bAborted, ref strSuccess, ref strError );
							}

                            // If !success and bAborted then we set success anyhow as we don't want to re-run the backup after being aborted
                            if ( bSuccess || bAborted == true )
                            {
                                // Both a success and a user abort stamp the last backup time and
                                // recompute the schedule, so an aborted profile is not retried
                                // until its next scheduled slot. Only a plain failure leaves it
                                // due, and it runs again on the next check.
                                configItem.LastBackedUpTime = dtNow;
                                configData.CalculateNextScheduledTimes();
                            }
								
                            if ( bSuccess )
                            {
                                // Only do revolving file stuff on successful backup
                                if ( configItem.IsRevolvingBackup )
                                {
                                    // Check if we should do weekly stuff
                                    DateTime now = System.DateTime.Now;
                                    // The weekly revolve runs only on the configured weekday and
                                    // at most once a calendar day. The day-of-year and year checks
                                    // together catch a previous revolve from an earlier day of
                                    // this year or from any earlier year.
                                    if ( configItem.RevolvingWeekDay == now.DayOfWeek )
                                    {
                                        if ( DateTimeUtils.IsNull( configItem.LastWeeklyRevolveDone ) || configItem.LastWeeklyRevolveDone.DayOfYear < now.DayOfYear || configItem.LastWeeklyRevolveDone.Year < now.Year )
                                        {
                                            DoWeeklyRevolve( configItem );
                                        }
                                    }
    
                                    // Check if we should do monthly stuff, on or after the configured day of the month
                                    if ( ( DateTimeUtils.IsNull( configItem.LastMonthlyRevolveDone ) || configItem.LastMonthlyRevolveDone.Month != now.Month ) && now.Day >= configItem.RevolvingMonthDay )
                                    {
                                        DoMonthlyRevolve( configItem );
                                    }
                                }
    
                                // When the backup succeeds with per-file copy errors, the error
                                // report body is the success text, because that text holds the
                                // copied and error counts. Success reports are sent only when
                                // there were no errors.
                                if ( configItem.NumErrors > 0 && configItem.EmailErrorReports )
                                {
                                    strMailSubject = string.Format( "Backup Scheduler Error Report for profile '{0}'", configItem.Name );
                                    strMailMessage = strSuccess;
                                    // A failed send throws into the outer catch. That skips the
                                    // remaining profiles in this pass; finally resets the flags.
                                    if ( !Mail.SendMail( MainForm.Form.Document.OptionsData, configItem.EmailAddress, strMailSubject, strMailMessage, new StringArrayList() ) )
                                    {
                                        throw new Exception( "Failed to send mail" );
                                    }
                                }
                                else if ( configItem.NumErrors <= 0 && configItem.EmailSuccessReports )
                                {
                                    strMailSubject = string.Format( "Backup Scheduler Success Report for profile '{0}'", configItem.Name );
                                    strMailMessage = strSuccess;
                                    if ( !Mail.SendMail( MainForm.Form.Document.OptionsData, configItem.EmailAddress, strMailSubject, strMailMessage, new StringArrayList() ) )
                                    {
                                        throw new Exception( "Failed to send mail" );
                                    }
                                }
                            }
                            else if ( configItem.EmailErrorReports && strError.Length > 0 )
                            {
                                strMailSubject = string.Format( "Backup Scheduler Error Report for profile '{0}'", configItem.Name );
                                if ( bAborted )
                                {
                                    strMailMessage = "The backup was aborted!";
                                }
                                else
                                {
                                    strMailMessage = strError;
                                }
                                if ( !Mail.SendMail( MainForm.Form.Document.OptionsData, configItem.EmailAddress, strMailSubject, strMailMessage, new StringArrayList() ) )
                                {
                                    throw new Exception( "Failed to send mail" );
                                }
                            }

                            this.Running = false;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
            }
            finally
            {
                // Reset on every path, so a failed pass does not stop later backups.
                this.Running = false;
                m_bCheckingSchedules = false;

                // mainForm was already dereferenced inside the loop, so this null check only
                // protects the finally block when no profile was due.
                if ( mainForm != null )
                {
                    mainForm.Enabled = true;
                    if ( bRetVal == true )
                    {
                        mainForm.Activate();
                    }
                }
            }
            
            return bRetVal;
        }

        /// <summary>
        /// Forces the creation of any directories required by the configItem that are not present in the destination folder.
        /// </summary>
        /// <param name="strDestDir">The destination directory where we want the directory structure created.</param>
        /// <param name="configItem">The BackupManager configuration data we are using.</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool ForceCreationOfDestinationDirectoryStructure( string strDestDir, ConfigurationItem configItem )
        {
            bool bRetVal = false;
            StringArrayList strSourceDirArray = new StringArrayList();
            StringArrayList strSourceFileArray = new StringArrayList();
            string strDir = "";
			DirectoryInformationArrayList dirInfoArray = new DirectoryInformationArrayList();

            try
            {
                if ( configItem != null )
                {
					// GetSourceDirectoryList fills the source directory list and a parallel file
					// list. The conversion below is given the file list as its root list and
					// rewrites the directory list in place, so each directory becomes a path
					// relative to its matching entry.
					configItem.GetSourceDirectoryList( ref strSourceDirArray, ref strSourceFileArray, ref dirInfoArray );

                    // After conversion every entry begins with a backslash, which is why it can be
                    // appended directly to strDestDir without a separator.
                    if ( ConvertFileListToRelativePaths( strSourceFileArray, ref strSourceDirArray ) == false )
                    {
                        throw new Exception( "Failed to convert directories to be relative to the base directory." );
                    }

                    // Ensure base destdir exists
                    if ( Win32.MakeSureDirectoryPathExists( strDestDir + "\\" ) == 0 )
                    {
						string strError;
						strError = string.Format( "Unable to create the directory '{0}'.", strDestDir );
						throw new Exception( strError );
                    }

                    // For each directory
                    foreach ( string dir in strSourceDirArray )
                    {
                        // Example: a strDestDir of "D:\Bak" and an entry of "\Docs\A" give
                        // "D:\Bak\Docs\A\".
                        strDir = strDestDir + dir + "\\";

                        // Ensure dir is created
                        if ( Win32.MakeSureDirectoryPathExists( strDir ) == 0 )
                        {
							string strError;
							strError = string.Format( "Unable to create the directory '{0}'.", strDir );
							throw new Exception( strError );
                        }
                    }
                    
                    // Success
                    bRetVal = true;
                }
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
            }
            finally
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// This creates the folder that holds the zip path and returns true when the API reports a
        /// non-zero result. The API creates every folder up to the last separator of the file path.
        /// </summary>
        public bool ForceCreationOfZipDir( string strFilePath )
        {
            bool bRetVal = false;

            try
            {
                // Ensure dir is created
                bRetVal = Win32.MakeSureDirectoryPathExists( strFilePath ) > 0;
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
            }

            return bRetVal;
        }

		#region Filelist Conversion

        /// <summary>
        /// Converts a list of files (denoted with standard fully qualified pathnames) into a list of files relative to the source root bases 
        /// provided in strRootDirArray.
        /// </summary>
        /// <param name="strRootDirArray">The directory list that each entry in the file list needs to be relative to when converting</param>
        /// <param name="strFileList">The list of files to convert</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool ConvertFileListToRelativePaths(StringArrayList strRootDirArray, ref StringArrayList strFileList)
        {
			string strFile;
			string strFile2;
			string strErrMsg;
			string strDir;
			StringBuilder sbRetStr = null;
            bool bRetVal = false;

            try
            {
                for ( int i=0; i<strFileList.Count; i++ )
                {
                    strFile = strFileList[i];
                    // An empty root directory means the file is kept by name only, at the top
                    // level below the destination.
                    strDir = strRootDirArray[i];

                    if ( strDir.Length > 0 )
                    {
                        sbRetStr = new StringBuilder( Win32.MAX_PATH );
                        // The buffer holds MAX_PATH (256) characters, so longer relative paths
                        // cannot be returned. Both paths are passed as normal files.
                        if ( Win32.PathRelativePathTo( sbRetStr, strDir, Win32.FILE_ATTRIBUTE_NORMAL, strFile, Win32.FILE_ATTRIBUTE_NORMAL ) == true )
                        {
                            strFile2 = sbRetStr.ToString();

                            // Remove "./" if present
                            if ( strFile2.IndexOf( ".\\" ) == 0 )
                            {
                                strFile2 = strFile2.Substring(2);
                            }

                            // Substring(0) is the whole string, so this test is true for any path
                            // except a lone "\". In practice a backslash is always prepended, and
                            // a result that already starts with "\" gets a second one.
                            if ( strFile2.Substring(0) != "\\" )
                            {
                                strFile2 = "\\" + strFile2;
                            }

                            strFileList.SetAt( i, strFile2 );
                        }
                        else
                        {
                            strErrMsg = string.Format( "Failed to convert the path of '{0}' to a relative path of '{1}'.", strFile, strDir );
                            throw new Exception( strErrMsg );
                        }
                    }
                    else
                    {
                        // No dir specified so just use filename by itself
                        strFile = Path.GetFileName( strFile );

                        if ( strFile.Substring(0) != "\\" )
                        {
                            strFile = "\\" + strFile;
                        }
                        strFileList.SetAt( i, strFile );
                    }
                }
                
                bRetVal = true;
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
     
                bRetVal = false;
            }

            return bRetVal;
        }
		
        /// <summary>
        /// Converts a list of files (denoted with standard fully qualified pathnames) into a list of files relative to the strBaseDir.
        /// </summary>
        /// <param name="strBaseDir">The directory we want the resulting file list to be relative to</param>
        /// <param name="strFileList">The list of files to convert</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool ConvertFileListToRelativePaths(string strBaseDir, ref StringArrayList strFileList)
        {
			string strFile;
			string strFile2;
			string strErrMsg;
			StringBuilder sbRetStr = null;
            bool bRetVal = false;

            try
            {
                for ( int i=0; i<strFileList.Count; i++ )
                {
                    strFile = strFileList[i];
                    sbRetStr = new StringBuilder( Win32.MAX_PATH );
                    if ( Win32.PathRelativePathTo( sbRetStr, strBaseDir, Win32.FILE_ATTRIBUTE_NORMAL, strFile, Win32.FILE_ATTRIBUTE_NORMAL ) == true )
                    {
                        strFile2 = sbRetStr.ToString();

                        // Remove "./" if present
                        if ( strFile2.IndexOf( ".\\" ) == 0 )
                        {
                            strFile2 = strFile2.Substring(2);
                        }

                        strFileList.SetAt( i, strFile2 );
                    }
                    else
                    {
                        strErrMsg = string.Format( "Failed to convert the path of '{0}' to a relative path of '{1}'.", strFile, strBaseDir );
                        throw new Exception( strErrMsg );
                    }
                }
                
                bRetVal = true;
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
     
                bRetVal = false;
            }

            return bRetVal;
        }
		#endregion

        /// <summary>
        /// Builds a list of files in the destination folder that do not directly match the contents of the
        /// source folder.  This list will not include any directories---only individual files.
        /// </summary>
        /// <param name="strSourceDir">The path of the source directory</param>
        /// <param name="strDestDir">The path of the destination directory</param>
        /// <param name="strExtraDestFiles">Returns the list of files that were found in the destination folder
        /// but not in the source folder.</param>
        public void PrepareListOfExtraDestFiles( string strSourceDir, string strDestDir, StringArrayList strExtraDestFiles )
        {
			StringArrayList strSourceDirs = null;
			StringArrayList strDestDirs = null;
			StringArrayList strSourceFiles = new StringArrayList();
			StringArrayList strDestFiles = new StringArrayList();
			StringArrayList strNormalisedSourceFiles = new StringArrayList();
			StringArrayList strNormalisedDestFiles = new StringArrayList();
			string strRelPath = "";

            try
            {
                strExtraDestFiles.Clear();

                // Get dir trees of source and destination
                FileUtils.GetDirectoryStructure( strSourceDir, out strSourceDirs );
                FileUtils.GetListOfFilesInDirectories( strSourceDirs, strSourceFiles );

                // Normalise entries in strSourceFiles to relative
				foreach ( string strFile in strSourceFiles )
				{
					// Relative names are taken by cutting off the length of the root string. This
					// assumes every listed path starts with exactly that root text. A root given
					// with a trailing backslash drops the separator, and one without it keeps the
					// separator, but both lists are cut the same way so they stay comparable.
					strRelPath = strFile.Substring( strSourceDir.Length );
					strNormalisedSourceFiles.Add( strRelPath );
				}

                // Normalise dest dir
                FileUtils.GetDirectoryStructure( strDestDir, out strDestDirs );
                FileUtils.GetListOfFilesInDirectories( strDestDirs, strDestFiles );

                // Normalise entries in strDestFiles to relative
				foreach ( string strFile in strDestFiles )
				{
					strRelPath = strFile.Substring( strDestDir.Length );
					strNormalisedDestFiles.Add( strRelPath );
				}
				
                bool bFound;

                // For each entry in strDestFiles, check if it exists in strSourceFiles
				foreach ( string strDestFile in strNormalisedDestFiles )
				{
					bFound = false;
					foreach( string strSourceFile in strNormalisedSourceFiles )
					{
						if ( String.Compare( strDestFile, strSourceFile, true ) == 0 )
						{
							bFound = true;
							break;
						}
					}

					// If not, add it to strExtraDestFiles
					if ( bFound == false )
					{
						strExtraDestFiles.Add( strDestFile );
					}
				}
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
            }
            finally
            {
            }
			
            return;
        }
		
        /// <summary>
        /// Executes a normal file to file backup.
        /// </summary>
        /// <param name="configItem">The configuration item being backed up</param>
        /// <param name="bAborted">Returns whether or not the backup was aborted</param>
        /// <param name="strSuccess">Returns a success report (used for emailing if required)</param>
        /// <param name="strError">Returns an error report (used for emailing if required)</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool DoBackupToDir( ConfigurationItem configItem, ref bool bAborted, ref string strSuccess, ref string strError )
        {
			bool bRetVal = false;
			StringArrayList strSourceFiles = new StringArrayList();
			StringArrayList strDestFiles = new StringArrayList();
			StringArrayList strGeneratedDestFileList = new StringArrayList();
			string strLogFilePath, strStr, strSourceFile, strDestFile;
			string strTempStr;
			ProgressForm progress = null;
			int iNumFailures = 0;
			int iNumFilesCopied = 0;
            int iDisplayUpdateFrequency = 1;
            int iFileCount, i, iPercentage;
			FileInfo fileInfoSource = null;
			FileInfo fileInfoDest = null;
			bool bNeedsCopying;
			StreamWriter fileLog = null;
            string strTraceMsg = "";

            try
            {
                // configItem is dereferenced here and again in finally, so the null check below
                // does not protect against a null item.
                strTraceMsg = string.Format("DoBackupToDir called for profile '{0}'.", configItem.Name );
                MainForm.WriteLogInfoMessage( strTraceMsg );

                // The callers read bAborted even on failure, so it is reset here before any early
                // exit can occur.
                bAborted = false;	// Initialise at start

                if ( configItem != null )
                {
                    // Setup log and success/error strings
                    strLogFilePath = configItem.LogFileName;
                    // The StreamWriter constructor overwrites the log file, so each run keeps only
                    // the latest log for the profile.
                    fileLog = new StreamWriter( strLogFilePath );
                    strStr = string.Format( "Profile '{0}' Starting Backup: {1}", configItem.Name, System.DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss") );
                    fileLog.WriteLine(strStr);
                    strSuccess = strStr + "\n";

                    // Create dir for backup target
                    //
                    // Get list of required dirs
                    // Build a list of directories required below m_configItem.DestDir
                    if ( !ForceCreationOfDestinationDirectoryStructure( configItem.DestDir, configItem ) )
                    {
                        throw new Exception( "Failed to create the destination directory structure." );
                    }

                    fileLog.WriteLine( "Directory structure created.");

                    // Get list of files
                    // Prepare list of backup files
                    if ( configItem.PrepareListOfFilesToBackup( ref m_strBackupFiles, ref strSourceFiles ) )
                    {
                        if ( m_strBackupFiles.Count == 0 )
                        {
                            fileLog.WriteLine( "There are no files matching your requirements to backup!");
                        }
                        else
                        {
                            // Prepare list of filenames for new destination
                            strGeneratedDestFileList = m_strBackupFiles.Clone();

                            // Change paths of files to be relative to source dir so we can prepend destDir
                            if ( !ConvertFileListToRelativePaths( strSourceFiles, ref strGeneratedDestFileList ) )
                            {
                                throw new Exception( "Failed to convert paths to relative paths" );
                            }

                            // Add destdir to paths
                            for ( int j=0; j<strGeneratedDestFileList.Count; j++ )
                            {
                                strGeneratedDestFileList[j] = configItem.DestDir + strGeneratedDestFileList[j];
                            }

                            // Create progress dialog as required
                            if ( configItem.DisplayProgressBar )
                            {
                                progress = new ProgressForm();
                                progress.Show();
                                progress.SetNumFiles( m_strBackupFiles.Count );
                                progress.SetNumProcessed(0);
                                progress.SetConfigText( "Profile: " + configItem.Name );
                            }

                            iFileCount = m_strBackupFiles.Count;
                    
                            // The refresh interval is every file for up to 100 files, every 2nd
                            // file up to 500, and every 10th file above that. The first file, the
                            // last file and any file over 400000 bytes always refresh the display.
                            if ( iFileCount > 1000 )
                            {
                                iDisplayUpdateFrequency = 10;
                            }
                            else if ( iFileCount > 500 )
                            {
                                iDisplayUpdateFrequency = 10;
                            }
                            else if ( iFileCount > 100 )
                            {
                                iDisplayUpdateFrequency = 2;
                            }

                            for ( i=0; i<iFileCount; i++ )
                            {
                                strSourceFile = m_strBackupFiles[i];
                                strDestFile = strGeneratedDestFileList[i];

                                // Skipped refreshes still pump messages, so the progress window
                                // and its abort button keep responding during long copies.
                                if ( (i==0) || ( (i + 1) % iDisplayUpdateFrequency == 0 ) || i==(iFileCount - 1) || ( new FileInfo( strSourceFile ).Length > 400000 ) )
                                {
                                    // Calculate percentage done
                                    iPercentage = (int)( ( (double)(i + 1) / (double)iFileCount ) * 100.0 );
                                    strTempStr = string.Format("Copying {0} of {1} ({2}%)", (i + 1).ToString(), iFileCount.ToString(), iPercentage.ToString() );

                                    if ( progress != null )
                                    {
                                        progress.SetInfoText( i+1, strTempStr, strSourceFile );
                                    }
                                }
                                else
                                {
                                    Utils.MessagePump();
                                }

                                // Check if user aborted
                                if ( progress != null && progress.GetIsAborted() == true )
                                {
                                    fileLog.WriteLine( "Backup aborted by user!" );
                                    bAborted = true;
                                    break;
                                }

                                // Decide if source needs copying
                                bNeedsCopying = true;
                                try
                                {
                                    // A file is re-copied when the size differs or when the
                                    // last-write time differs in any field down to milliseconds.
                                    // If reading either file's info throws, the exception is
                                    // swallowed and bNeedsCopying stays true, so the file is
                                    // copied.
                                    if (File.Exists(strDestFile) == true)
                                    {
                                        fileInfoDest = new FileInfo(strDestFile);
                                        fileInfoSource = new FileInfo(strSourceFile);
                                        bNeedsCopying = (   (fileInfoSource.Length != fileInfoDest.Length) 
                                                            || (fileInfoSource.LastWriteTime.Year != fileInfoDest.LastWriteTime.Year)
                                                            || (fileInfoSource.LastWriteTime.Month != fileInfoDest.LastWriteTime.Month)
                                                            || (fileInfoSource.LastWriteTime.Day != fileInfoDest.LastWriteTime.Day)
                                                            || (fileInfoSource.LastWriteTime.Hour != fileInfoDest.LastWriteTime.Hour)
                                                            || (fileInfoSource.LastWriteTime.Minute != fileInfoDest.LastWriteTime.Minute)
                                                            || (fileInfoSource.LastWriteTime.Second != fileInfoDest.LastWriteTime.Second)
                                                            || (fileInfoSource.LastWriteTime.Millisecond != fileInfoDest.LastWriteTime.Millisecond) );
                                    }
                                }
                                catch (Exception) {}

                                // Copy if required
                                if ( bNeedsCopying )
                                {
                                    // Remove read-only flag as we just want to copy over us anyway
                                    FileUtils.RemoveReadOnlyFlag( strDestFile );

                                    try
                                    {
                                        // Copy the file
                                        File.Copy( strSourceFile, strDestFile, true );
                                        strStr = string.Format( "Copied '{0}' to '{1}'", strSourceFile, strDestFile );
                                        fileLog.WriteLine( strStr );

                                        // Change last modified time
                                        File.SetLastWriteTime( strDestFile, File.GetLastWriteTime( strSourceFile ) );
                                        
                                        // Success
                                        iNumFilesCopied++;
                                    }
                                    catch (Exception)
                                    {
                                        iNumFailures++;
                                        strStr = string.Format( "FAILED- Copy from '{0}' to '{1}'", strSourceFile, strDestFile );
                                        fileLog.WriteLine( strStr );
                                    }
                                }
                                else
                                {
                                    strStr = string.Format( "'{0}' file unchanged from '{1}'. No copy required.", strSourceFile, strDestFile );
                                    fileLog.WriteLine( strStr );
                                }
                            }

                            // Note that we still continue if !bAborted after a failed copy attempt just in case it was to a network share 
                            // that went down etc.

                            // Check if user aborted at end
                            if ( bAborted )
                            {
                                if ( progress != null )
                                {
                                    progress.Close();
                                }
								
                                MessageBox.Show( "Backup has been aborted!", Application.ProductName );
                                // An abort is turned into an exception so the shared catch writes
                                // strError and closes the log. The caller then treats bAborted as
                                // done for scheduling.
                                throw new Exception( "Backup has been aborted by user!" );
                            }

                            fileLog.WriteLine( "Backup complete");
                            strSuccess += "Backup complete\n";

                            fileLog.WriteLine( "===============");
                            strSuccess += "===============\n";

                            strStr = string.Format( "Num.Files Copied = {0}", iNumFilesCopied.ToString() );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";

                            strStr = string.Format( "Num.Errors = {0}", iNumFailures.ToString() );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";

                            // Store number of errors against this profile
                            configItem.NumErrors = iNumFailures;

                            // Record for logging
							if ( strDestFiles.Count > 0 )
							{
								strStr = string.Format( "The extra files found below the '{0}' directory were:-", configItem.DestDir );
								fileLog.WriteLine( strStr );

								foreach ( string strFile in strDestFiles )
								{
									fileLog.WriteLine( strFile );
								}
							}

                            strStr = string.Format( "Ending Backup: {0}", System.DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss") );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";
                        
                            if ( progress != null )
                            {
                                progress.Close();
                            }
                            
                            bRetVal = true;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }

                strError = string.Format("Backup failed with following error:\n\n{0}", e.Message );
                if ( fileLog != null )
                {
                    fileLog.WriteLine( strError );
                }

                if ( progress != null )
                {
                    progress.Close();
                }
   
                bRetVal = false;
            }
            finally
            {
                if ( fileLog != null )
                {
                    fileLog.Close();
                }

                strTraceMsg = string.Format("Leaving DoBackupToDir for profile '{0}'.  bAborted={1}, bRetVal={2}, strError='{3}'",
                                            configItem.Name, bAborted.ToString(), bRetVal.ToString(), strError );
                MainForm.WriteLogInfoMessage( strTraceMsg );
            }

            return bRetVal;
        }

		public static bool AddFileToZip( Archive.ArchiveWriter zipWriter, string strFullPath, string strRelPath )
		{
			bool bRetVal = true;
            
			try
			{
				// Add file with new path
				if ( zipWriter == null )
				{
					throw new Exception( "AddFileToZip - No zipWriter!" );
				}

				if ( !zipWriter.Add( strFullPath, strRelPath ) )
				{
                    bRetVal = false;
				}
			}
			catch(Exception e)
			{
				if ( MainForm.GetTraceSwitch().TraceError )
				{
					System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
				}

                bRetVal = false;
			}

			return bRetVal;
		}

        public delegate bool AddFileToZipDelegate( Archive.ArchiveWriter zipWriter, string strFullPath, string strRelPath );

        /// <summary>
        /// Executes a file to zip file backup.
        /// </summary>
        /// <param name="configItem">The configuration item being backed up</param>
        /// <param name="strOverrideZipPath">Specifies the zip file that will be created.  If 
        /// not set, this method will use the configItem.DestZip property to determine the full path to the file.</param>
        /// <param name="bAborted">Returns whether or not the backup was aborted</param>
        /// <param name="strSuccess">Returns a success report (used for emailing if required)</param>
        /// <param name="strError">Returns an error report (used for emailing if required)</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool DoBackupToZipFile( ConfigurationItem configItem, string strOverrideZipPath, ref bool bAborted, ref string strSuccess, ref string strError )
        {
			bool bRetVal = false;
			StringArrayList strSourceFiles = new StringArrayList();
			StringArrayList strGeneratedDestFileList = new StringArrayList();
			string strLogFilePath, strStr, strSourceFile, strDestFile, strZipFile, strTempFile = "";
			string strTempStr;
			ProgressForm progress = null;
            int iFileCount = 0;
            int iDisplayUpdateFrequency = 1;
            int i;
            int iPercentage = 0;
			Archive.ArchiveWriter zipWriter = null;
			int numAdded = 0;
			StreamWriter fileLog = null;
            string strTraceMsg = "";
		
            BackupManager.AddFileToZipDelegate mAddFileZip = null;
            IAsyncResult AsyncResult = null;

            try
            {
                strTraceMsg = string.Format("DoBackupToZipFile called for profile '{0}'.", configItem.Name );
                MainForm.WriteLogInfoMessage( strTraceMsg );

                bAborted = false;	// Initialise at start

                if ( configItem != null )
                {
                    // Setup log and success/error strings
                    strLogFilePath = configItem.LogFileName;
                    // The archive is first built in a temporary .zip and copied to the destination
                    // only after it is complete. An aborted or failed run therefore never replaces
                    // the previous archive with a partial one.
                    strTempFile = FileUtils.CreateTempFileWithExtension( ".zip" );
                    fileLog = new StreamWriter( strLogFilePath );
                    strStr = string.Format( "Profile '{0}' Starting Backup: {1}", configItem.Name, System.DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss") );
                    fileLog.WriteLine(strStr);
                    strSuccess = strStr + "\n";

                    // An empty override means the configured DestZip is used. Revolving backups
                    // pass the day-specific name instead.
                    if ( strOverrideZipPath.Length == 0 )
                    {
                        strZipFile = configItem.DestZip;
                    }
                    else
                    {
                        strZipFile = strOverrideZipPath;
                    }

                    // Get list of files
                    // Prepare list of backup files
                    if ( configItem.PrepareListOfFilesToBackup( ref m_strBackupFiles, ref strSourceFiles ) )
                    {
                        if ( m_strBackupFiles.Count == 0 )
                        {
                            fileLog.WriteLine( "There are no files matching your requirements to backup!");
                            // As in DoBackupToDir, nothing is backed up and the previous archive
                            // stays in place.
                            return bRetVal;
                        }
                        else
                        {
                            // Prepare list of filenames for new destination
                            strGeneratedDestFileList = m_strBackupFiles.Clone();

                            // Change paths of files to be relative to zip base dir
                            if ( configItem.ZipPathTypeProperty == ConfigurationItem.ZipPathType.eRelative )
                            {
                                if ( !ConvertFileListToRelativePaths( configItem.ZipBaseDir, ref strGeneratedDestFileList ) )
                                {
                                    throw new Exception( "Failed to convert paths to relative paths" );
                                }
                            }
                        }

                        // Create progress dialog as required
                        if ( configItem.DisplayProgressBar )
                        {
                            progress = new ProgressForm();
                            progress.Show();
                            progress.SetNumFiles( m_strBackupFiles.Count );
                            progress.SetNumProcessed(0);
                            progress.SetConfigText( "Profile: " + configItem.Name );
                        }

                        iFileCount = m_strBackupFiles.Count;
                    
                        if ( iFileCount > 1000 )
                        {
                            iDisplayUpdateFrequency = 10;
                        }
                        else if ( iFileCount > 500 )
                        {
                            iDisplayUpdateFrequency = 10;
                        }
                        else if ( iFileCount > 100 )
                        {
                            iDisplayUpdateFrequency = 2;
                        }
					
                        // Add the files
                        zipWriter = new Archive.ArchiveWriter();	// Object always returned so we don't check for null
                        if ( zipWriter != null )
                        {
                            // The archive is opened at the highest level. The static BackupManagerZipStep
                            // fields mirror the current file only for that class; the delegate
                            // call below receives its arguments directly.
                            zipWriter.Open( strTempFile, Archive.ArchiveWriter.clMaxCompression );
                            BackupManagerZipStep.s_zipWriter = zipWriter;
                            for ( i=0; i<iFileCount; i++ )
                            {
                                strSourceFile = m_strBackupFiles[i];
                                strDestFile = strGeneratedDestFileList[i];

                                if ( (i==0) || ( (i + 1) % iDisplayUpdateFrequency == 0 ) || i==(iFileCount - 1) || ( new FileInfo( strSourceFile ).Length > 400000 ) )
                                {
                                    // Calculate percentage done
                                    iPercentage = (int)( ( (double)(i + 1) / (double)iFileCount ) * 100.0 );
                                    strTempStr = string.Format("Copying {0} of {1} ({2}%)", (i + 1).ToString(), iFileCount.ToString(), iPercentage.ToString() );

                                    if ( progress != null )
                                    {
                                        progress.SetInfoText( i+1, strTempStr, strSourceFile );
                                    }
                                }
                                else
                                {
                                    Utils.MessagePump();
                                }

                                mAddFileZip = new AddFileToZipDelegate( AddFileToZip );

                                BackupManagerZipStep.s_strFullPath = strSourceFile;
                                BackupManagerZipStep.s_strRelativePath = strDestFile;

                                // Add the file on a worker thread so the display keeps updating
                                AsyncResult = mAddFileZip.BeginInvoke( zipWriter, strSourceFile, strDestFile, null, null );

                                while ( AsyncResult.IsCompleted != true )
                                {
                                    Utils.MessagePump();

                                    // Check if user aborted
                                    if ( progress != null && progress.GetIsAborted() == true )
                                    {
                                        progress.SetInfoText( i+1, "", "Please wait aborting backup....." );
                                        fileLog.WriteLine( "Backup aborted by user!" );
                                        bAborted = true;
                                        // Breaking out leaves the add still running. EndInvoke
                                        // below blocks until it finishes, so the writer is never
                                        // closed while an add is in progress.
                                        break;
                                    }

                                    System.Threading.Thread.Sleep( 100 );
                                }

                                // A single failed add ends the whole zip backup through the catch,
                                // unlike the folder copy, which counts failures and continues.
                                if ( !mAddFileZip.EndInvoke( AsyncResult ) )
                                {
                                    throw new Exception( "Failed to add the file '" + strSourceFile + "' to the zip file!" );
                                }
                                else
                                {
                                    numAdded++;
                                }

                                if ( bAborted == true )
                                {
                                    break;
                                }
                            }

                            if ( !bAborted )
                            {
                                strTempStr = string.Format("Copied {0} of {1} ({2}%)", (iFileCount).ToString(), iFileCount.ToString(), iPercentage.ToString() );
                                if ( progress != null )
                                {
                                    progress.SetInfoText( iFileCount, strTempStr, "Please wait preparing zip file...." );
                                }
                            }
						
                            if ( progress != null )
                            {
                                // The abort button is disabled before the close-and-copy steps,
                                // because those steps cannot be interrupted.
                                progress.EnableAbortButton( false );
                            }
						
                            if ( bAborted )
                            {
                                if ( progress != null )
                                {
                                    progress.Close();
                                }
                                FileUtils.DeleteFile( strTempFile );
                                MessageBox.Show( "Backup has been aborted!", Application.ProductName );
                                throw new Exception( "Backup has been aborted by user!" );
                            }
						
                            // Finished file copies so close and copy zip file to dest; an
                            // archive that could not be finished is unreadable and replaces nothing.
                            if ( !zipWriter.Close() )
                            {
                                throw new Exception( "Failed to finish the zip file!" );
                            }
                            // The folder is created first, because File.Delete throws when the
                            // folder is missing.
                            ForceCreationOfZipDir( strZipFile );
                            System.IO.File.Delete( strZipFile );
                            System.IO.File.Copy( strTempFile, strZipFile, true );

                            bRetVal = true;

                            strStr = string.Format( "Created zip file: {0}", strZipFile );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";

                            strStr = string.Format( "Copied {0} files to zip file.", numAdded.ToString() );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";

                            FileUtils.DeleteFile( strTempFile );

                            strStr = string.Format( "Ending Backup: {0}", System.DateTime.Now.ToString("dddd dd MMMM yyyy HH:mm:ss") );
                            fileLog.WriteLine( strStr );
                            strSuccess += strStr + "\n";
                                    
                            // No errors if we get this far
                            configItem.NumErrors = 0;
                                
                            if ( progress != null )
                            {
                                progress.Close();
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }

                strError = string.Format("Backup to zip failed with following error:\n\n{0}", e.Message );
                if ( fileLog != null )
                {
                    fileLog.WriteLine( strError );
                }

                if ( progress != null )
                {
                    progress.Close();
                }
   
                bRetVal = false;
            }
            finally
            {
                // On every path the writer is closed and the temporary zip removed.
                if ( zipWriter != null )
                {
                    zipWriter.Close();
                }
                FileUtils.DeleteFile( strTempFile );

                if ( fileLog != null )
                {
                    fileLog.Close();
                }

                strTraceMsg = string.Format("Leaving DoBackupToZipFile for profile '{0}'.  bAborted={1}, bRetVal={2}, strError='{3}'",
                                            configItem.Name, bAborted.ToString(), bRetVal.ToString(), strError );
                MainForm.WriteLogInfoMessage( strTraceMsg );
            }

            return bRetVal;
        }

        /// <summary>
        /// Executes a revolving backup.
        /// </summary>
        /// <param name="configItem">The configuration item being backed up</param>
        /// <param name="bAborted">Returns whether or not the backup was aborted</param>
        /// <param name="strSuccess">Returns a success report (used for emailing if required)</param>
        /// <param name="strError">Returns an error report (used for emailing if required)</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool DoRevolvingBackup( ConfigurationItem configItem, ref bool bAborted, ref string strSuccess, ref string strError )
        {
            bool bRetVal = false;
            string strDayZipPath = "";
            string strTraceMsg = "";

            try
            {
                strTraceMsg = string.Format("DoRevolvingBackup called for profile '{0}'.", configItem.Name );
                MainForm.WriteLogInfoMessage( strTraceMsg );

                // The revolving backup writes today's named zip through the normal zip path.
                // Weekly and monthly rotation is done later by the caller, and only if this step
                // succeeds.
                strDayZipPath = configItem.GetTodaysRevolvingBackupName();
                bRetVal = DoBackupToZipFile( configItem, strDayZipPath, ref bAborted, ref strSuccess, ref strError );
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Called to shuffle the weekly rev backups.
        /// </summary>
        /// <param name="configItem">The configItem being backed up</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool DoWeeklyRevolve( ConfigurationItem configItem )
        {
            bool bRetVal = true;
            string strTodaysFile = "";
            string strDest = "";
            string strTemp = "";
            string strTraceMsg = "";

            try
            {
                strTraceMsg = string.Format("DoWeeklyRevolve called for profile '{0}'.", configItem.Name );
                MainForm.WriteLogInfoMessage( strTraceMsg );

                // Get today's backup file
                strTodaysFile = configItem.GetTodaysRevolvingBackupName();

                // The rotation runs from oldest to newest, 4←3, 3←2, 2←1, so each move lands on a
                // slot that was just emptied. After the loop strTemp holds slot 1, which then
                // receives a copy of today's file. Four weekly archives are kept.
                for ( int i=3; i>=1; i-- )
                {
                    strDest = configItem.GetWeeklyRevolvingBackupName( i+1 );
                    strTemp = configItem.GetWeeklyRevolvingBackupName( i );
                    
                    if (File.Exists(strDest)==true)
                    {
                        FileUtils.DeleteFile( strDest );
                    }

                    if ( File.Exists( strTemp ) == true )
                    {
                        File.Move( strTemp, strDest );
                    }
                }

                // Set the first revolving file
                File.Copy( strTodaysFile, strTemp, true );

                // Store last weekly revolve time in reg
                configItem.LastWeeklyRevolveDone = System.DateTime.Now;
                // The revolve time is saved only after the copy succeeds, so a failed revolve is
                // tried again after the next successful backup.
                configItem.StoreConfigToRegistry();
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }

                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Called to shuffle the monthly rev backups.
        /// </summary>
        /// <param name="configItem">The configItem being backed up</param>
        /// <returns>Returns true for success, false on failure</returns>
        public bool DoMonthlyRevolve( ConfigurationItem configItem )
        {
            bool bRetVal = true;
            string strTodaysFile = "";
            string strDest = "";
            string strTemp = "";
            string strTraceMsg = "";

            try
            {
                strTraceMsg = string.Format("DoMonthlyRevolve called for profile '{0}'.", configItem.Name );
                MainForm.WriteLogInfoMessage( strTraceMsg );

                // Get today's backup file
                strTodaysFile = configItem.GetTodaysRevolvingBackupName();

                // The monthly rotation works the same way with RevolvingKeepNumPrevMonths slots.
                // With one slot kept the loop does not run and slot 1 simply receives the copy.
                strTemp = configItem.GetMonthlyRevolvingBackupName( 1 );
                for ( int i=configItem.RevolvingKeepNumPrevMonths-1; i>=1; i-- )
                {
                    strDest = configItem.GetMonthlyRevolvingBackupName( i+1 );
                    strTemp = configItem.GetMonthlyRevolvingBackupName( i );
                    
                    if (File.Exists(strDest)==true)
                    {
                        FileUtils.DeleteFile( strDest );
                    }

                    if ( File.Exists( strTemp ) == true )
                    {
                        File.Move( strTemp, strDest );
                    }
                }

                // Set the first revolving file
                File.Copy( strTodaysFile, strTemp, true );

                // Store last monthly revolve time in reg
                configItem.LastMonthlyRevolveDone = System.DateTime.Now;
                configItem.StoreConfigToRegistry();
            }
            catch(Exception e)
            {
                if ( MainForm.GetTraceSwitch().TraceError )
                {
                    System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
                }

                bRetVal = false;
            }

            return bRetVal;
        }
    }

    /// <summary>
    /// This is a static, single-slot version of the zip add that reads its inputs from the static
    /// fields below. It is not thread-safe for concurrent backups, and failures are only traced.
    /// </summary>
    public class BackupManagerZipStep
    {
    	public static void AddFileToZip()
    	{
    		try
    		{
    			// Add file with new path
    			if ( s_zipWriter == null )
    			{
    				throw new Exception( "AddFileToZip - No zipWriter!" );
    			}
    
    			if ( !s_zipWriter.Add( s_strFullPath, s_strRelativePath ) )
    			{
    				throw new Exception( "AddFileToZip failed!" );
    			}
    		}
    		catch(Exception e)
    		{
    			if ( MainForm.GetTraceSwitch().TraceError )
    			{
    				System.Diagnostics.Trace.WriteLine( e.Message + e.StackTrace );
    			}
    		}
    	}
    	
    public static string s_strFullPath = "";
    public static string s_strRelativePath = "";
    public static Archive.ArchiveWriter s_zipWriter = null;

    }
}
