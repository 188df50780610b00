/*
 * Holds one backup profile and turns it into schedule decisions and lists of files to copy. Its
 * settings travel three ways: through ISerializable (GetObjectData and SetObjectData, matched by
 * value name), through an INI section named after the profile (WriteDataToINIFile and
 * InitializeDataFromINIFile), and, for the last weekly and monthly revolve dates only, through
 * per-profile registry values. CalculateNextScheduledTime combines active days, scheduled time,
 * frequency and last backup time into NextScheduledTime, which BackupDue then checks against the
 * clock. PrepareListOfFilesToBackup expands directory entries and single files into index-aligned
 * lists of files and root directories, removes duplicates and filters by extension.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// Settings of one backup profile plus its run state (last backup, next slot, error count,
	/// force flags); the deserialization constructor restores it through SetObjectData.
	/// </summary>
	[Serializable]
	public class ConfigurationItem : System.Runtime.Serialization.ISerializable
	{
		#region Constants

		/// <summary>
		/// Written as SchemaVersion by GetObjectData; stored data with a higher version makes
		/// SetObjectData throw through CustomExceptions before any field is read.
		/// </summary>
		protected const int m_nSchemaVersion = 1;

		/// <summary>
		/// Some of these are INI keys and some are serialization names; DestDir, ScheduledTime and
		/// Frequency serve as both, so renaming one of those changes the INI section and the stored
		/// profiles at once.
		/// </summary>
		private const string IDS_ACTIVEDAYS_VALUE 				= "ActiveDays";
		private const string IDS_SCHEDULEDTIME_VALUE 			= "ScheduledTime";
		private const string IDS_SOURCEDIR_VALUE 				= "SourceDir";
		private const string IDS_DESTDIR_VALUE 					= "DestDir";
		private const string IDS_DESTZIPLOC_VALUE 				= "DestZipLoc";
		private const string IDS_EXCLUDEEXTS_VALUE 				= "ExcludeExts";
		private const string IDS_FREQUENCY_VALUE				= "Frequency";
		private const string IDS_REVOLVING_ACTIVEDAYS			= "RevolvingDays";
		private const string IDS_REVOLVING_WEEKDAYS				= "RevolvingWeekDay";
		private const string IDS_REVOLVING_MONTHDAY				= "RevolvingMonthDay";
		private const string IDS_REVOLVING_KEEPNUMPREVMONTHS	= "RevolvingKeepNumPrevMonths";
		

		/// <summary>
		/// Width in minutes of the window after NextScheduledTime in which BackupDue still fires;
		/// CalculateNextScheduledTime gives up a slot once this much time has passed it.
		/// </summary>
		private const int kMAXLATERUNMINS = 120;


		#endregion

		#region Enums

		public enum DestinationType { eDirectory, eZipFile };
		public enum FrequencyUnits { eHours, eDays, eWeeks };
		public enum ZipPathType { eFull, eRelative };

		#endregion

		#region Member variables

		protected string			m_strName;
		protected bool				m_bEnabled;
		protected bool				m_bDisplayProgressBar;
		protected DestinationType	m_DestinationType;
		protected string			m_strDestDir;
		protected string			m_strDestZip;
		/// <summary>
		/// Excluded extensions are the keys; values are never read. Hashtable enumeration order is
		/// not defined, so lists built from it can come out in any order.
		/// </summary>
		protected Hashtable			m_ExcludeExtMap;
		/// <summary>
		/// Active days are DayOfWeek keys; values are never read. IsActiveDay looks up DayOfWeek
		/// values, so a key stored as a plain int would not count.
		/// </summary>
		protected Hashtable			m_ActiveDaysMap;
		/// <summary>
		/// Only hour and minute are used: AtScheduledTime and the INI ScheduledTime value ignore
		/// the date part.
		/// </summary>
		protected DateTime			m_dtScheduledTime;
		protected FrequencyUnits	m_nFrequencyUnits;
		protected int				m_nFrequency;
		protected ZipPathType		m_nZipPathType;
		protected string			m_strZipBaseDir;
		/// <summary>
		/// Individually chosen files; PrepareListOfFilesToBackup adds them with an empty root and
		/// no DirectoryInformation, so no extension filter applies to them.
		/// </summary>
		protected StringArrayList	m_strSourceFileArray;
		/// <summary>
		/// Source directory entries, each possibly recursive; GetSourceDirectoryList expands them
		/// into directory lists.
		/// </summary>
		protected DirectoryInformationArrayList	m_dirInfoArrayList;		
		protected string			m_strEmailAddress;
		protected bool				m_bEmailErrorReports;
		protected bool				m_bEmailSuccessReports;
		protected bool				m_bRevolvingBackup;
		protected DayOfWeek			m_nRevolvingWeekDay;
		protected int				m_nRevolvingMonthDay;
		protected int				m_nRevolvingKeepNumPrevMonths;
		protected DateTime			m_dtLastBackedupTime;
		/// <summary>
		/// Not serialized; only the constructor and CalculateNextScheduledTime assign it, so after
		/// deserialization it holds DateTime's default until CalculateNextScheduledTime runs.
		/// </summary>
		protected DateTime			m_dtNextScheduledTime;
		/// <summary>
		/// Set through ForceBackup and cleared by the first BackupDue call that sees it.
		/// </summary>
		protected bool				m_bForceBackup;
		protected bool				m_bForceWeeklyBackupRevolve;
		protected bool				m_bForceMonthlyBackupRevolve;		
		protected bool				m_bHasLogFile;
		protected int				m_nNumErrors;	
		/// <summary>
		/// The two revolve dates are serialized and also mirrored in the registry by
		/// StoreConfigToRegistry and LoadConfigFromRegistry.
		/// </summary>
		protected DateTime			m_dtLastWeeklyRevolve;
		protected DateTime			m_dtLastMonthlyRevolve;

		#endregion

		#region Constructors

		/// <summary>
		/// A new profile: enabled, no sources, no active days, daily at the current time, never
		/// backed up.
		/// </summary>
		public ConfigurationItem()
		{
			m_strName = "";
			m_bEnabled = true;
			m_strDestDir = "";
			m_strDestZip = "";
			m_ExcludeExtMap = new Hashtable();
			m_ActiveDaysMap = new Hashtable();
			m_dtScheduledTime = DateTime.Now;
			m_nFrequencyUnits = FrequencyUnits.eDays;
			m_nFrequency = 1;
			m_strZipBaseDir = "";
			m_strSourceFileArray = new StringArrayList();
			m_dirInfoArrayList = new DirectoryInformationArrayList();
			m_strEmailAddress = "";
			m_nRevolvingMonthDay = 1;
			m_nRevolvingKeepNumPrevMonths = 6;
			// A new profile reports -1 through NumErrors; SetObjectData restores the stored count.
			m_nNumErrors = -1;
			// Also nulls both revolve dates; with NextScheduledTime null as well, nothing is
			// scheduled until CalculateNextScheduledTime runs.
			ClearLastBackedUpTime();
			DateTimeUtils.SetToNull(ref m_dtNextScheduledTime);
		}

		/// <summary>
		/// The default constructor does not run here, so any field SetObjectData does not assign
		/// keeps its type default (false, zero, null or DateTime.MinValue).
		/// </summary>
		public ConfigurationItem(SerializationInfo info, StreamingContext ctxt)
		{
			SetObjectData(info, ctxt);
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}
		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; }
		}

		public bool DisplayProgressBar
		{
			get { return m_bDisplayProgressBar; }
			set { m_bDisplayProgressBar = value; }
		}

		public DestinationType DestinationTypeProperty
		{
			get { return m_DestinationType; }
			set { m_DestinationType = value; }
		}

		public string DestDir
		{
			get { return m_strDestDir; }
			set { m_strDestDir = value; }
		}

		public string DestZip
		{
			get { return m_strDestZip; }
			set { m_strDestZip = value; }
		}
	
		/// <summary>
		/// Setting replaces the map object itself; keys must be DayOfWeek values for IsActiveDay
		/// and ActiveDayCount to see them.
		/// </summary>
		public Hashtable ActiveDaysMap
		{
			get { return m_ActiveDaysMap; }
			set { m_ActiveDaysMap = value; }
		}

		public DateTime ScheduledTime
		{
			get { return m_dtScheduledTime; }
			set { m_dtScheduledTime = value; }
		}

		public int Frequency
		{
			get { return m_nFrequency; }
			set { m_nFrequency = value; }
		}

		public FrequencyUnits FrequencyUnitsProperty
		{
			get { return m_nFrequencyUnits; }
			set { m_nFrequencyUnits = value; }
		}

		public ZipPathType ZipPathTypeProperty
		{
			get { return m_nZipPathType; }
			set { m_nZipPathType = value; }
		}

		public string ZipBaseDir
		{
			get { return m_strZipBaseDir; }
			set { m_strZipBaseDir = value; }
		}

		public StringArrayList SourceFileArray
		{
			get { return m_strSourceFileArray; }
			set { m_strSourceFileArray = value; }
		}

		public DirectoryInformationArrayList DirInfoArrayList
		{
			get { return m_dirInfoArrayList; }
			set { m_dirInfoArrayList = value; }
		}

		public string EmailAddress
		{
			set { m_strEmailAddress = value; }
			get { return m_strEmailAddress; }
		}
	
		public bool EmailErrorReports
		{
			set { m_bEmailErrorReports = value; }
			get { return m_bEmailErrorReports; }
		}

		public bool EmailSuccessReports
		{
			set { m_bEmailSuccessReports = value; }
			get { return m_bEmailSuccessReports; }

		}

		public bool IsRevolvingBackup
		{
			set { m_bRevolvingBackup = value; }
			get { return m_bRevolvingBackup; }
		}

		/// <summary>
		/// Write-only; BackupDue returns true once for a forced backup and then clears the flag.
		/// </summary>
		public bool ForceBackup
		{
			set { m_bForceBackup	= value; }
		}

		public bool ForceWeeklyBackupRevolve
		{
			set { m_bForceWeeklyBackupRevolve	= value; }
		}

		public bool ForceMonthlyBackupRevolve
		{
			set { m_bForceMonthlyBackupRevolve	= value; }
		}

		public DayOfWeek RevolvingWeekDay
		{
			set { m_nRevolvingWeekDay = value; }
			get { return m_nRevolvingWeekDay; }
		}

		public int RevolvingMonthDay
		{
			set { m_nRevolvingMonthDay = value; }
			get { return m_nRevolvingMonthDay; }
		}

		public int RevolvingKeepNumPrevMonths
		{
			set { m_nRevolvingKeepNumPrevMonths = value; }
			get { return m_nRevolvingKeepNumPrevMonths; }
		}	

		public DateTime LastWeeklyRevolveDone
		{
			set { m_dtLastWeeklyRevolve	= value; }
			get { return m_dtLastWeeklyRevolve; }
		}

		public DateTime LastMonthlyRevolveDone
		{
			set { m_dtLastMonthlyRevolve	= value; }
			get { return m_dtLastMonthlyRevolve; }
		}

		public DateTime LastBackedUpTime
		{
			set { m_dtLastBackedupTime	= value; }
			get { return m_dtLastBackedupTime; }
		}

		/// <summary>
		/// Read-only; assigned by CalculateNextScheduledTime.
		/// </summary>
		public DateTime NextScheduledTime
		{
			get { return m_dtNextScheduledTime; }
		}

		public int NumErrors
		{
			set { m_nNumErrors		= value; }
			get { return m_nNumErrors; }
		}

		public bool HasLogFile
		{
			get { return m_bHasLogFile; }
		}

		public string LogFileName
		{
			// The profile name is appended to the application data path as it is, so a profile
			// named Docs gives that path followed by Docs.log.
			get { return Utils.GetNonVersionedAppDataPath() + m_strName + ".log"; }
		}	
	
		#endregion

		#region Serialization

		public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// Schema Version
			int nSchemaVersion = 0;
			// Read first so that a newer layout is refused before any field changes. GetValue
			// throws when a name is missing, which is why only the revolve dates below sit inside
			// a try block.
			nSchemaVersion	= (int)info.GetValue("SchemaVersion",typeof(int));
			if(nSchemaVersion > m_nSchemaVersion)
			{
				CustomExceptions.ThrowSchemaException(GetType(),nSchemaVersion, m_nSchemaVersion);
			}

			m_strName		= (string)info.GetValue("Name",typeof(string));
			m_bEnabled		= (bool)info.GetValue("Enabled",typeof(bool));
			m_bDisplayProgressBar	= (bool)info.GetValue("DisplayProgressBar",typeof(bool));
			m_DestinationType	= (DestinationType)info.GetValue("DestinationType", typeof(DestinationType));

			m_strDestDir		= (string)info.GetValue(IDS_DESTDIR_VALUE, typeof(string));
			m_strDestZip		= (string)info.GetValue("DestZip",typeof(string));

			m_strSourceFileArray		= (StringArrayList)info.GetValue("SourceFileArray",typeof(StringArrayList));
			m_dirInfoArrayList          = (DirectoryInformationArrayList)info.GetValue("SourceDirInfoArrayList",typeof(DirectoryInformationArrayList));
			m_ExcludeExtMap		= (Hashtable)info.GetValue("ExcludeExtMap",typeof(Hashtable));

			m_ActiveDaysMap		= (Hashtable)info.GetValue("ActiveDaysMap",typeof(Hashtable));
			
			m_nFrequency			= (int)info.GetValue(IDS_FREQUENCY_VALUE,typeof(int));
			m_nFrequencyUnits		= (FrequencyUnits)info.GetValue("FrequencyUnits",typeof(FrequencyUnits));

			m_dtScheduledTime		= (DateTime)info.GetValue(IDS_SCHEDULEDTIME_VALUE,typeof(DateTime));
	
			m_bRevolvingBackup		= (bool)info.GetValue("RevolvingBackup",typeof(bool));			
			m_nRevolvingWeekDay		= (DayOfWeek)info.GetValue(IDS_REVOLVING_WEEKDAYS,typeof(DayOfWeek));
			m_nRevolvingMonthDay	= (int)info.GetValue(IDS_REVOLVING_MONTHDAY,typeof(int));			
			m_nRevolvingKeepNumPrevMonths = (int)info.GetValue(IDS_REVOLVING_KEEPNUMPREVMONTHS, typeof(int));
			
			m_dtLastBackedupTime = (DateTime)info.GetValue("LastBackedupTime",typeof(DateTime));
			m_nNumErrors	     = (int)info.GetValue("NumErrors",typeof(int));

			// Not all configurations will have these keys, so on serialization, we don't want to cause a failure.
			try
			{				
				// If LastWeeklyRevolve is missing, the monthly read is skipped too and both keep
				// the values they had before the call, DateTime.MinValue when called from the
				// deserialization constructor.
				m_dtLastWeeklyRevolve  = (DateTime)info.GetValue("LastWeeklyRevolve",typeof(DateTime));				
				m_dtLastMonthlyRevolve = (DateTime)info.GetValue("LastMonthlyRevolve",typeof(DateTime));
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			m_nZipPathType      = (ZipPathType)info.GetValue("ZipPathType",typeof(ZipPathType));
			m_strZipBaseDir     = (string)info.GetValue("ZipBaseDir",typeof(string));

			m_strEmailAddress		= (string)info.GetValue("EmailAddress",typeof(string));
			m_bEmailErrorReports	= (bool)info.GetValue("EmailErrorReports",typeof(bool));
			m_bEmailSuccessReports	= (bool)info.GetValue("EmailSuccessReports",typeof(bool));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			// Each name written here must match the one SetObjectData reads; the order of AddValue
			// calls does not matter because values are looked up by name. Force flags, the
			// log-file flag and the next scheduled time are not written.
			info.AddValue("SchemaVersion",m_nSchemaVersion);
			info.AddValue("Name",m_strName);
			info.AddValue("Enabled",m_bEnabled);			
			info.AddValue("DisplayProgressBar",m_bDisplayProgressBar);			
			info.AddValue("DestinationType",m_DestinationType);			
			info.AddValue(IDS_DESTDIR_VALUE,m_strDestDir);
			info.AddValue("DestZip",m_strDestZip);

			info.AddValue("SourceFileArray",		m_strSourceFileArray);
			info.AddValue("SourceDirInfoArrayList", m_dirInfoArrayList); 
			info.AddValue("ExcludeExtMap",			m_ExcludeExtMap);

			info.AddValue("ActiveDaysMap",			m_ActiveDaysMap);

			info.AddValue(IDS_FREQUENCY_VALUE,   m_nFrequency);			

			info.AddValue("FrequencyUnits",		 m_nFrequencyUnits);

			info.AddValue(IDS_SCHEDULEDTIME_VALUE, m_dtScheduledTime);

			info.AddValue("RevolvingBackup",		m_bRevolvingBackup);
			info.AddValue(IDS_REVOLVING_WEEKDAYS,	m_nRevolvingWeekDay);
			info.AddValue(IDS_REVOLVING_MONTHDAY,	m_nRevolvingMonthDay);
			info.AddValue(IDS_REVOLVING_KEEPNUMPREVMONTHS, m_nRevolvingKeepNumPrevMonths);

			info.AddValue("LastBackedupTime",   	m_dtLastBackedupTime);
			info.AddValue("NumErrors",				m_nNumErrors);
		
			info.AddValue("LastWeeklyRevolve",		m_dtLastWeeklyRevolve);
			info.AddValue("LastMonthlyRevolve",		m_dtLastMonthlyRevolve);

			info.AddValue("ZipPathType",m_nZipPathType);
			info.AddValue("ZipBaseDir",m_strZipBaseDir);

			info.AddValue("EmailAddress",m_strEmailAddress);
			info.AddValue("EmailErrorReports",m_bEmailErrorReports);
			info.AddValue("EmailSuccessReports",m_bEmailSuccessReports);		
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the last backed up time and the last weekly and monthly revolve times to null
		/// </summary>
		public void ClearLastBackedUpTime()
		{
			DateTimeUtils.SetToNull(ref m_dtLastBackedupTime   );
			DateTimeUtils.SetToNull(ref m_dtLastWeeklyRevolve  );
			DateTimeUtils.SetToNull(ref m_dtLastMonthlyRevolve );
		}

		/// <summary>
		/// Inverse of GetFrequencyUnitsFromString; an undefined enum value gives an empty string.
		/// </summary>
		public static string GetFrequencyUnitsAsString(FrequencyUnits units)
		{
			string strUnits = "";

			switch(units)
			{
				case FrequencyUnits.eHours:
					strUnits = "Hours";
					break;
				case FrequencyUnits.eDays:
					strUnits = "Days";
					break;
				case FrequencyUnits.eWeeks:
					strUnits = "Weeks";
					break;
			}
	
			return strUnits;
		}


		/// <summary>
		/// Case-insensitive, so "hours" gives eHours; any other text, including an empty string or
		/// null, falls back to eDays.
		/// </summary>
		public static FrequencyUnits GetFrequencyUnitsFromString(string strUnits)
		{
			FrequencyUnits units = FrequencyUnits.eDays;

			if(String.Compare(strUnits,"Hours",true) == 0)
			{
				units = FrequencyUnits.eHours;
			}
			else if(String.Compare(strUnits,"Days",true) == 0)
			{
				units = FrequencyUnits.eDays;
			}
			else if(String.Compare(strUnits,"Weeks",true) == 0)
			{
				units = FrequencyUnits.eWeeks;
			}
			
			return units;
		}

		/// <summary>
		/// Given today's day of the week, returns the corresponding {Sun|Mon|Tue|Wed|Thu|Fri|Sat}
		/// uses this to create a backup name to be uniquely identified for today
		/// </summary>
		/// <returns></returns>
		public string GetTodaysRevolvingBackupName()
		{
			string		strBackupName = "";			
			string      strDay  = "";
			DateTime	dtNow = DateTime.Now;	
			DayOfWeek	day = dtNow.DayOfWeek;
			
			switch(day)
			{
				case DayOfWeek.Sunday:
					strDay = "Sun";
					break;
				case DayOfWeek.Monday:
					strDay = "Mon";
					break;
				case DayOfWeek.Tuesday:
					strDay = "Tue";
					break;
				case DayOfWeek.Wednesday:
					strDay = "Wed";
					break;
				case DayOfWeek.Thursday:
					strDay = "Thu";
					break;
				case DayOfWeek.Friday:
					strDay = "Fri";
					break;
				case DayOfWeek.Saturday:
					strDay = "Sat";
					break;

			}
		
			// Example: DestZip C:\Backups\Docs.zip, Name Docs, run on a Wednesday gives
			// C:\Backups\Docs Prev Wed.zip, so the same name comes back every seven days.
			strBackupName = System.IO.Path.GetDirectoryName(DestZip) + "\\" + Name + " Prev " + strDay + ".zip";

			return strBackupName;
		}

		/// <summary>
		/// Generates the name of the zip file for a specific week number (0 based though)
		/// </summary>
		/// <param name="nWeekNo"></param>
		/// <returns></returns>
		public string GetWeeklyRevolvingBackupName(int nWeekNo)
		{
			string strBackupName = "";			
			string strWeekNo = nWeekNo.ToString();
			
			// With the same DestZip and Name, nWeekNo 0 gives C:\Backups\Docs PrevWeek 0.zip; the
			// number is written as given, without padding.
			strBackupName = System.IO.Path.GetDirectoryName(DestZip) + "\\" + Name + " PrevWeek " + strWeekNo + ".zip";
			
			return strBackupName;
		}

		public string GetMonthlyRevolvingBackupName(int nMonthNo)
		{
			string strBackupName = "";			
			string strMonthNo = nMonthNo.ToString();
			
			// Same pattern as the weekly name: nMonthNo 2 gives C:\Backups\Docs PrevMonth 2.zip.
			strBackupName = System.IO.Path.GetDirectoryName(DestZip) + "\\" + Name + " PrevMonth " + strMonthNo + ".zip";
			
			return strBackupName;
		}
	
		public string GetLastWeeklyRevolveKey()
		{
			// The name is trimmed, so outer spaces in the profile name do not change the registry
			// value name; profiles whose trimmed names are equal share the value.
			return m_strName.Trim() + "LastWeeklyRevolve";
		}

		public string GetLastMonthlyRevolveKey()
		{
			return m_strName.Trim() + "LastMonthlyRevolve";
		}

		/// <summary>
		/// Reads the last weekly and monthly revolve times from the registry
		/// </summary>
		public void LoadConfigFromRegistry()
		{
			string	strWeeklyKey = "";
			string	strMonthlyKey = "";
			string	strWeekly = "";
			string	strMonthly = "";

			try
			{
				strWeeklyKey  = GetLastWeeklyRevolveKey();
				strMonthlyKey = GetLastMonthlyRevolveKey();

				// A missing value comes back as the empty-string default and is read as never
				// revolved.
				strWeekly = (string)MainForm.LocalUserRegistry.GetValue(strWeeklyKey,"");

				if(strWeekly.Length == 0)
				{
					DateTimeUtils.SetToNull(ref m_dtLastWeeklyRevolve);
				}
				else
				{
					// Convert.ToDateTime parses with the current culture; a string it cannot parse
					// jumps to the catch, leaving the monthly date as it was.
					m_dtLastWeeklyRevolve = Convert.ToDateTime(strWeekly);
				}

				strMonthly = (string)MainForm.LocalUserRegistry.GetValue(strMonthlyKey,"");

				if(strMonthly.Length == 0)
				{
					DateTimeUtils.SetToNull(ref m_dtLastMonthlyRevolve);
				}
				else
				{
					m_dtLastMonthlyRevolve = Convert.ToDateTime(strMonthly);
				}
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Writes the last weekly and monthly revolve times to the registry
		/// </summary>
		public void StoreConfigToRegistry()
		{
			string	strWeeklyKey = "";
			string	strMonthlyKey = "";
			string	strWeekly = "";
			string	strMonthly = "";

			try
			{
				strWeeklyKey  = GetLastWeeklyRevolveKey();
				strMonthlyKey = GetLastMonthlyRevolveKey();

				// Only the date is kept, with the month spelled out in the current culture: a
				// revolve at 22:30 reads back through LoadConfigFromRegistry as midnight of that
				// day.
				strWeekly  = m_dtLastWeeklyRevolve.ToString("dd MMMM yyyy");
				strMonthly = m_dtLastMonthlyRevolve.ToString("dd MMMM yyyy");

				// A failed write is only traced; the caller is not told.
				MainForm.LocalUserRegistry.SetValue(strWeeklyKey, strWeekly);
				MainForm.LocalUserRegistry.SetValue(strMonthlyKey, strMonthly);
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}
	
		/// <summary>
		/// Returns a private INI file string
		/// </summary>
		/// <param name="strSection"></param>
		/// <param name="strKey"></param>
		/// <param name="strDefault"></param>
		/// <param name="strValue"></param>
		/// <param name="strINIPath"></param>
		/// <returns></returns>
		public static int GetPrivateProfileString(string strSection, string strKey, string strDefault, ref string strValue, string strINIPath)
		{
			int	nResult = 0;			
			// At most 255 characters are read. The returned count comes from
			// Win32.GetPrivateProfileString, and InitializeDataFromINIFile treats a count above
			// zero as the key being present.
			System.Text.StringBuilder	sb = new System.Text.StringBuilder( 255 );

			nResult = Win32.GetPrivateProfileString(strSection, strKey, strDefault, sb, 255, strINIPath);

			strValue = sb.ToString();

			return nResult;
		}

		/// <summary>
		/// Writes the configuration data to the INI file.  There are a number of values that need
		/// to be written out to the file.  These override any existing settings in the INI file
		/// </summary>
		public bool WriteDataToINIFile(string strINIFile)
		{
			bool		bResult = false;
			string		strErrMsg = "";
			string		strTemp = "";		
			System.Collections.IEnumerator		myEnum = null;			
			DictionaryEntry	d;		
			string  strKey = "";
			string  strExcludeExtList = "";
			StringArrayList	strActiveDays = new StringArrayList();				

			try
			{
				// INI file should've already been copied into local location
				if(!File.Exists(strINIFile))
				{
					strErrMsg = String.Format("Cannot locate the INI file '{0}'.",strINIFile);
					throw (new Exception(strErrMsg));
				}

				// ActiveDays.  Runs on the days defined by this active days list			
				for(int i = 0; i <= 6; i++)
				{
					// Walks Sunday (0) to Saturday (6), so the list is always in week order: Mon,
					// Wed and Fri give "Mon,Wed,Fri", and no active day writes an empty value.
					if(m_ActiveDaysMap.ContainsKey((DayOfWeek)i) == true)
					{										
						switch((DayOfWeek)i)
						{			
							case DayOfWeek.Sunday:
								strActiveDays.Add("Sun");
								break;
							case DayOfWeek.Monday:
								strActiveDays.Add("Mon");
								break;
							case DayOfWeek.Tuesday:
								strActiveDays.Add("Tue");
								break;
							case DayOfWeek.Wednesday:
								strActiveDays.Add("Wed");
								break;
							case DayOfWeek.Thursday:
								strActiveDays.Add("Thu");
								break;
							case DayOfWeek.Friday:
								strActiveDays.Add("Fri");
								break;
							case DayOfWeek.Saturday:
								strActiveDays.Add("Sat");
								break;						
							
						}
					}
				}
				
				for(int i = 0; i < strActiveDays.Count; i++)
				{
					if(strTemp.Length > 0)
					{
						strTemp = strTemp + ",";
					}

					strTemp = strTemp + strActiveDays.GetAt(i);
				}

				// WritePrivateProfileString returns zero on failure. Each failure throws into the
				// catch below, so the method returns false, and keys written before it stay in the
				// file.
				if(Win32.WritePrivateProfileString(m_strName,IDS_ACTIVEDAYS_VALUE,strTemp,strINIFile) == 0)
				{
					strErrMsg = String.Format("Cannot write the ActiveDays value in the '{0}' section of the INI file.",m_strName);
					throw (new Exception(strErrMsg));
				}

								
				// Scheduled Time
				strTemp = String.Format("{0}{1}",m_dtScheduledTime.Hour.ToString("00"),m_dtScheduledTime.Minute.ToString("00"));

				// The value is hour and minute, two digits each: 07:05 becomes "0705", the HHmm
				// form InitializeDataFromINIFile parses.
				if(Win32.WritePrivateProfileString(m_strName,IDS_SCHEDULEDTIME_VALUE,strTemp,strINIFile) == 0)
				{
					strErrMsg = String.Format("Cannot write the ScheduledTime value in the '{0}' section of the INI file.",m_strName);
					throw (new Exception(strErrMsg));
				}

				// DestDir
				if(m_DestinationType == DestinationType.eDirectory)
				{
					// Only the key for the current destination type is written. The other key
					// stays as it is in the section, and InitializeDataFromINIFile checks
					// DestZipLoc before DestDir.
					if(Win32.WritePrivateProfileString(m_strName,IDS_DESTDIR_VALUE,m_strDestDir,strINIFile) == 0)
					{
						strErrMsg = String.Format("Cannot write the DestDir name in the '{0}' section of the INI file.",m_strName);
						throw (new Exception(strErrMsg));
					}
				}

				// DestZip
				if(m_DestinationType == DestinationType.eZipFile)
				{
					if(Win32.WritePrivateProfileString(m_strName,IDS_DESTZIPLOC_VALUE,m_strDestZip,strINIFile) == 0)
					{
						strErrMsg = String.Format("Cannot write the DestZipLoc name in the '{0}' section of the INI file.",m_strName);
						throw (new Exception(strErrMsg));
					}
				}

				// Exclude Extensions
				myEnum = m_ExcludeExtMap.GetEnumerator();

				while(myEnum.MoveNext())
				{
					d = (DictionaryEntry)myEnum.Current;

					strKey = (string)d.Key;
				
					// A comma goes in only when the key is non-empty and something is already
					// joined: keys tmp and bak give "tmp,bak" in Hashtable order, and an empty key
					// adds nothing.
					if((strKey.Length > 0)&&(strExcludeExtList.Length > 0))
					{
						strExcludeExtList = strExcludeExtList + ",";
					}

					strExcludeExtList = strExcludeExtList + strKey;				
				}

				if(Win32.WritePrivateProfileString(m_strName,IDS_EXCLUDEEXTS_VALUE,strExcludeExtList,strINIFile) == 0)
				{
					strErrMsg = String.Format("Cannot write the ExcludeExts value in the '{0}' section of the INI file.",m_strName);
					throw (new Exception(strErrMsg));
				}


				// Frequency
				strTemp = m_nFrequency.ToString();

				// Frequency is written as a plain number; the frequency units are not part of the
				// INI section.
				if(Win32.WritePrivateProfileString(m_strName,IDS_FREQUENCY_VALUE,strTemp,strINIFile) == 0)
				{
					strErrMsg = String.Format("Cannot write the Frequency value in the '{0}' section of the INI file.",m_strName);
					throw (new Exception(strErrMsg));
				}
				
				bResult = true;
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			return bResult;
		}

		/// <summary>
		/// This method retrieves a list of extensions that should be excluded when
		/// performing a backup.
		/// </summary>
		/// <param name="strExtArray"></param>
		public void GetExcludeExtensions(ref StringArrayList strExtArray)
		{			
			string	    strExt = "";
			IEnumerator	myEnum = null;

			try
			{
				// The caller's list is emptied first, so it ends with only the non-empty excluded
				// extensions, in Hashtable order. A non-string key throws into the catch and
				// leaves the list part-filled.
				strExtArray.Clear();
			
				myEnum = m_ExcludeExtMap.GetEnumerator();
	
				while(myEnum.MoveNext())
				{
					strExt = (string)((DictionaryEntry)myEnum.Current).Key;
				
					if(strExt.Length > 0)
					{
						strExtArray.Add(strExt);
					}
				}
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Checks to see if the specified day is one of the scheduled backup days
		/// </summary>
		/// <param name="nDay"></param>
		/// <returns></returns>
		public bool IsActiveDay(DayOfWeek nDay)
		{
			bool	bResult = false;
			
			if(m_ActiveDaysMap.ContainsKey(nDay) == true)
			{
				bResult = true;
			}
			
			return bResult;
		}

		/// <summary>
		/// Returns the number of active days a schedule is set to run
		/// </summary>
		/// <returns></returns>
		public int ActiveDayCount()
		{
			int         nResult = 0;
		
			// Checks the seven weekdays one by one through IsActiveDay, so keys that are not
			// DayOfWeek values are never counted and the result is 0 to 7.
			if(IsActiveDay(DayOfWeek.Monday))
			{
				nResult++;
			}
		
			if(IsActiveDay(DayOfWeek.Tuesday))
			{
				nResult++;
			}
		
			if(IsActiveDay(DayOfWeek.Wednesday))
			{
				nResult++;
			}
		
			if(IsActiveDay(DayOfWeek.Thursday))
			{
				nResult++;
			}
		
			if(IsActiveDay(DayOfWeek.Friday))
			{
				nResult++;
			}

			if(IsActiveDay(DayOfWeek.Saturday))
			{
				nResult++;
			}
		
			if(IsActiveDay(DayOfWeek.Sunday))
			{
				nResult++;
			}
		
			return nResult;
		}

		/// <summary>
		/// Checks to see whether the configuration needs to be backed up, either because a backup
		/// was forced or because the next scheduled time has passed by less than the allowed late run time
		/// </summary>
		/// <returns></returns>
		public bool BackupDue()
		{
			bool		bResult = false;					
			DateTime    dtNow = DateTime.Now;
			
			// A forced backup is due even when the profile is disabled, and only once, because the
			// flag is cleared here.
			if(m_bForceBackup == true)
			{
				bResult = true;

				// No need to force now
				m_bForceBackup = false;
			}
			else if ((m_bEnabled == true)&&(dtNow > m_dtNextScheduledTime) && (dtNow < m_dtNextScheduledTime + new System.TimeSpan(0,0,kMAXLATERUNMINS,0)))
			{
				// Both bounds are strict: with NextScheduledTime at 22:00 the backup is due from
				// just after 22:00 until just before 00:00, and a disabled profile is never due on
				// schedule.
				bResult = true;
            }
                 
			return bResult;
		}

		/// <summary>
		/// Converts a string abbreviated day name into a System.DayOfWeek
		/// </summary>
		/// <param name="strDay"></param>
		/// <param name="nDay"></param>
		/// <returns></returns>
		public bool ParseWeekDayString(string strDay, ref DayOfWeek nDay)
		{
			bool	bResult = true;

			// Trimmed first so that " Mon" and "Monday" both match Monday, case-insensitively. On
			// no match nDay keeps its value and false is returned.
			strDay = strDay.Trim();
		
			// A shorter string is compared whole and matches no day.
			strDay = strDay.Substring(0, Math.Min(3, strDay.Length));

			if(String.Compare(strDay,"Sun",true) == 0)
			{
				nDay = DayOfWeek.Sunday;
			}
			else if(String.Compare(strDay,"Mon",true) == 0)
			{
				nDay = DayOfWeek.Monday;
			}
			else if(String.Compare(strDay,"Tue",true) == 0)
			{
				nDay = DayOfWeek.Tuesday;
			}
			else if(String.Compare(strDay,"Wed",true) == 0)
			{
				nDay = DayOfWeek.Wednesday;
			}
			else if(String.Compare(strDay,"Thu",true) == 0)
			{
				nDay = DayOfWeek.Thursday;
			}
			else if(String.Compare(strDay,"Fri",true) == 0)
			{
				nDay = DayOfWeek.Friday;
			}
			else if(String.Compare(strDay,"Sat",true) == 0)
			{
				nDay = DayOfWeek.Saturday;
			}
			else
			{
				bResult = false;
			}

			return bResult;
		}		

		/// <summary>
		/// Passes out a list of directories to include in the backup, and the
		/// root directories used for include/exclude backup selections
		/// </summary>
		/// <param name="strSourceDirectories"></param>
		/// <param name="strRootDirectories"></param>
		public void GetSourceDirectoryList(ref StringArrayList strSourceDirectories, ref StringArrayList strRootDirectories, ref DirectoryInformationArrayList dirInfoArray)
		{
			StringArrayList strDirs=null;
			DirectoryInformation dirInfo=null;
			int i;
			int j;
			
			// Entries are walked from last to first and RemoveDuplicates keeps the first
			// occurrence, so a directory reached through several entries keeps the root and
			// DirectoryInformation of the entry listed later in DirInfoArrayList.
			strSourceDirectories.Clear();
			
			// These two arrays must always be of the same size
			strRootDirectories.Clear();
			dirInfoArray.Clear();
			
			for(i = m_dirInfoArrayList.Count-1; i >= 0; i--)
			{
				dirInfo = m_dirInfoArrayList[i];
				
				// A non-recursive entry adds just its own directory, with itself as root.
				if(dirInfo.Recursive==false)
				{
					strSourceDirectories.Add(dirInfo.Directory);
					strRootDirectories.Add(dirInfo.Directory);
					dirInfoArray.Add(dirInfo);
				}
				else
				{
					// A recursive entry adds each directory FileUtils.GetDirectoryStructure lists
					// for it, each paired with the entry's directory as root and the entry itself.
					FileUtils.GetDirectoryStructure(dirInfo.Directory,out strDirs);
					
					strSourceDirectories.Append(strDirs);
					
					// Makes strDirs and strRootDirs the exact same size
					for(j = 0; j < strDirs.Count; j++)
					{
						strRootDirectories.Add(dirInfo.Directory);
						dirInfoArray.Add(dirInfo);
					}					
				}
			}
			
			RemoveDuplicates(ref strSourceDirectories,ref strRootDirectories, ref dirInfoArray);

			return;
		}

		/// <summary>
		/// This method deletes directories that appear multiple times in the strList
		/// </summary>
		/// <param name="strList"></param>
		public void RemoveDuplicates(ref StringArrayList strList, ref StringArrayList strSynchList, ref DirectoryInformationArrayList dirInfoArray)
		{
			StringArrayList strTempArray=null;
			StringArrayList strTempSynchArray=null;
			DirectoryInformationArrayList dirInfoTempArray=null;
			Hashtable	hashTemp = new Hashtable();
			string   strItem="";
			int      i;
			
			// Acts only when the first two lists have equal length; otherwise all three come back
			// unchanged. The third list is read by the same index, so it must be at least as long.
			if(strList.Count == strSynchList.Count)
			{
				strTempArray      = strList.Clone();
				strTempSynchArray = strSynchList.Clone();
				dirInfoTempArray  = dirInfoArray.Clone();
				
				strList.Clear();
				strSynchList.Clear();
				dirInfoArray.Clear();
				
				for(i = 0; i < strTempArray.Count; i++)
				{
					strItem = strTempArray[i];
					
					// Keeps the first occurrence of each string under the Hashtable's
					// case-sensitive string equality: ["x","y","x"] with roots ["r1","r2","r3"]
					// becomes ["x","y"] and ["r1","r2"].
					if(hashTemp.ContainsKey(strItem) == false)
					{
						strList.Add(strItem);
						strSynchList.Add(strTempSynchArray[i]);
						dirInfoArray.Add(dirInfoTempArray[i]);
						hashTemp.Add(strItem,1);
					}
				}				
			}

			return;
		}

		
		/// <summary>
		/// This method generates a list of files to backup.  It takes in the user specified list of
		/// directories and files to backup and turns this into a list of actual files to back up,
		/// leaving out files whose extension is excluded for their directory.
		/// </summary>
		/// <param name="strBackupArray"></param>
		/// <param name="strRootDirArray"></param>
		/// <returns></returns>
		public bool PrepareListOfFilesToBackup(ref StringArrayList strBackupArray, ref StringArrayList strRootDirArray)
		{
			bool			bResult = false;		
			string			strTemp = "";
			string			strExt = "";
			StringArrayList strSourceDirs = new StringArrayList();
			StringArrayList strRootDirs = new StringArrayList();
			StringArrayList strFiles = new StringArrayList();
			StringArrayList strRootsDirsClone = null;
			DirectoryInformationArrayList dirInfoArray = new DirectoryInformationArrayList();
			DirectoryInformationArrayList fileInfoArray = new DirectoryInformationArrayList();
			DirectoryInformation dirInfo = null;

			try
			{
				strBackupArray.Clear();
				strRootDirArray.Clear();
				dirInfoArray.Clear();
				
				// Get the list of all directories that need to be searched.
				GetSourceDirectoryList(ref strSourceDirs, ref strRootDirs, ref dirInfoArray);

				// Get the list of files found in those directories				
				FileUtils.GetListOfFilesInDirectories(strSourceDirs,strRootDirs,dirInfoArray, strFiles, ref strRootDirArray, ref fileInfoArray);
				
				// Add individually selected files to the list of files found in directories
				foreach(string strFile in m_strSourceFileArray)
				{
					// Single files go after the directory files with an empty root and a null
					// DirectoryInformation, keeping the three lists aligned; a file also found
					// through a directory keeps that directory's root after RemoveDuplicates.
					strFiles.Add(strFile);
					strRootDirArray.Add("");
					fileInfoArray.Add(null);
				}

				RemoveDuplicates(ref strFiles, ref strRootDirArray, ref fileInfoArray);

				// The roots are copied because the loop below rebuilds strRootDirArray in place
				// while still reading the root for each index i.
				strRootsDirsClone = strRootDirArray.Clone();
				strRootDirArray.Clear();
				
				for(int i = 0; i < strFiles.Count; i++)
				{
					strTemp = strFiles[i];
					// Path.GetExtension includes the dot, as in ".tmp" for report.tmp, and returns
					// an empty string for a name without an extension.
					strExt  = System.IO.Path.GetExtension(strTemp);

					dirInfo = fileInfoArray[i];

					// At this point, we compare exclude backup extensions to the extension list				
					if ((dirInfo == null) || (dirInfo.BackupFileWithExtension(strExt) == true))
					{
						// Single files (null DirectoryInformation) are always kept; other files
						// only when their entry's BackupFileWithExtension allows the extension.
						strBackupArray.Add(strTemp);
						strRootDirArray.Add(strRootsDirsClone[i]);
					}
				}

				bResult = true;
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			// After an exception the result is false and the output lists may be part-filled.
			return bResult;
		}

		/// <summary>
		/// Reads back what WriteDataToINIFile writes in the section named after the profile:
		/// ActiveDays ("Mon,Tue"), ScheduledTime ("HHmm"), DestDir or DestZipLoc, ExcludeExts
		/// ("tmp,bak") and Frequency. False when the time or the destination is missing or a
		/// value cannot be read.
		/// </summary>
		public bool InitializeDataFromINIFile(string strINIFile)
		{
			bool		bResult = false;
			string		strTemp = "";
			DayOfWeek	nDay = DayOfWeek.Sunday;

			try
			{
				// The active days start from an empty map. A value that fails below stops the
				// method with the fields read up to that point already changed.
				m_ActiveDaysMap = new Hashtable();
				GetPrivateProfileString(m_strName, IDS_ACTIVEDAYS_VALUE, "", ref strTemp, strINIFile);
				foreach(string strDay in strTemp.Split(','))
				{
					// Empty pieces are skipped, so an empty ActiveDays value gives no active days
					// and "Mon,,Wed" gives Monday and Wednesday; any other unknown piece fails the
					// whole read.
					if(strDay.Trim().Length == 0)
					{
						continue;
					}
					if(ParseWeekDayString(strDay, ref nDay) == false)
					{
						throw new Exception(String.Format("Cannot read the ActiveDays value in the '{0}' section of the INI file.", m_strName));
					}
					m_ActiveDaysMap[nDay] = 1;
				}

				GetPrivateProfileString(m_strName, IDS_SCHEDULEDTIME_VALUE, "", ref strTemp, strINIFile);
				// ParseExact with only hours and minutes puts today's date on the result: "0705"
				// gives 07:05, and an empty or malformed value throws and returns false.
				m_dtScheduledTime = DateTime.ParseExact(strTemp.Trim(), "HHmm", System.Globalization.CultureInfo.InvariantCulture);

				// A non-empty DestZipLoc wins over DestDir when both keys exist; the field for the
				// other destination is not cleared.
				if(GetPrivateProfileString(m_strName, IDS_DESTZIPLOC_VALUE, "", ref strTemp, strINIFile) > 0)
				{
					m_DestinationType = DestinationType.eZipFile;
					m_strDestZip = strTemp;
				}
				else if(GetPrivateProfileString(m_strName, IDS_DESTDIR_VALUE, "", ref strTemp, strINIFile) > 0)
				{
					m_DestinationType = DestinationType.eDirectory;
					m_strDestDir = strTemp;
				}
				else
				{
					throw new Exception(String.Format("Cannot read the DestDir or DestZipLoc value in the '{0}' section of the INI file.", m_strName));
				}

				m_ExcludeExtMap = new Hashtable();
				GetPrivateProfileString(m_strName, IDS_EXCLUDEEXTS_VALUE, "", ref strTemp, strINIFile);
				foreach(string strExt in strTemp.Split(','))
				{
					if(strExt.Trim().Length > 0)
					{
						// Extensions are stored trimmed, so " tmp, bak" gives keys tmp and bak,
						// and a repeated extension ends up as one key.
						m_ExcludeExtMap[strExt.Trim()] = 1;
					}
				}

				GetPrivateProfileString(m_strName, IDS_FREQUENCY_VALUE, "", ref strTemp, strINIFile);
				// Int32.Parse throws on an empty or non-numeric value, making the method return
				// false; frequency units are not read from the INI file and keep their current
				// value.
				m_nFrequency = Int32.Parse(strTemp.Trim());

				bResult = true;
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError == true)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			return bResult;
		}

		/// <summary>
		/// Sets NextScheduledTime: null when disabled or without an active day. Otherwise the slot
		/// after the last backup (today at the scheduled time if never backed up), moved on to the
		/// first active day. A slot kMAXLATERUNMINS or more minutes past is missed, and the first
		/// slot after now is taken instead.
		/// </summary>
		public void CalculateNextScheduledTime()
		{
			DateTime	dtNow = DateTime.Now;
			DateTime	dtNext;

			// Returning here also keeps MoveToActiveDay, which needs an active day, from being
			// reached.
			if((m_bEnabled == false) || (ActiveDayCount() == 0))
			{
				DateTimeUtils.SetToNull(ref m_dtNextScheduledTime);
				return;
			}

			if(DateTimeUtils.IsNull(m_dtLastBackedupTime))
			{
				// Never backed up: today at the scheduled time if today is active, even when that
				// time has already passed, else the scheduled time of the next active day.
				dtNext = MoveToActiveDay(AtScheduledTime(dtNow));
			}
			else
			{
				dtNext = NextSlot(m_dtLastBackedupTime);
			}

			// Example, daily at 22:00 on Monday to Friday, last backup Friday 22:05: NextSlot
			// gives Monday 22:00, skipping the weekend. At Monday 23:00 that slot is kept and
			// BackupDue fires; at Tuesday 01:00 it is 120 minutes or more past, so the loop steps
			// to Tuesday 22:00, the first slot after now.
			if(dtNow >= dtNext.AddMinutes(kMAXLATERUNMINS))
			{
				while(dtNext <= dtNow)
				{
					dtNext = NextSlot(dtNext);
				}
			}

			m_dtNextScheduledTime = dtNext;
		}

		/// <summary>
		/// dt plus the frequency (at the scheduled time for days and weeks), moved on to the first
		/// active day.
		/// </summary>
		private DateTime NextSlot(DateTime dt)
		{
			// A frequency below 1 would never move on.
			int nFrequency = Math.Max(m_nFrequency, 1);

			// Hours keep the minute of the previous slot, so every 3 hours from 10:15 gives 13:15;
			// only a skip over an inactive day in MoveToActiveDay resets to the scheduled time.
			// Days and weeks always land on the scheduled time.
			switch(m_nFrequencyUnits)
			{
				case FrequencyUnits.eHours:
					dt = dt.AddHours(nFrequency);
					break;
				case FrequencyUnits.eWeeks:
					dt = AtScheduledTime(dt.AddDays(7 * nFrequency));
					break;
				// Any unit other than hours and weeks is treated as days.
				default:
					dt = AtScheduledTime(dt.AddDays(nFrequency));
					break;
			}

			return MoveToActiveDay(dt);
		}

		/// <summary>
		/// dt itself on an active day, else the scheduled time of the next active day. Call only
		/// with at least one active day.
		/// </summary>
		private DateTime MoveToActiveDay(DateTime dt)
		{
			// The day of dt is checked first, so an active dt comes back with its own time; each
			// skipped day moves to the scheduled time of the day after.
			while(IsActiveDay(dt.DayOfWeek) == false)
			{
				dt = AtScheduledTime(dt.AddDays(1));
			}

			return dt;
		}

		private DateTime AtScheduledTime(DateTime dt)
		{
			// Keeps the date of dt and takes hour and minute from ScheduledTime, dropping seconds:
			// Tuesday 15:40 with a scheduled time of 22:00 gives Tuesday 22:00.
			return dt.Date.AddHours(m_dtScheduledTime.Hour).AddMinutes(m_dtScheduledTime.Minute);
		}

		#endregion
	}
}
