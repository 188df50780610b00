/*
 * Holds the ordered list of backup-set configuration items, builds it from an INI file and
 * persists it through binary serialization with a schema version check. InitializeDataFromINIFile
 * replaces the list, reads the set count from the General section, then for each set reads its
 * name and has the item load its own INI data followed by its registry settings. Lookup, removal
 * and schedule recalculation all index into the same ArrayList. The IListViewTarget methods let a
 * list view pull column layout, row count, cell text, tag and font row by row, each resolving the
 * row through GetConfiguration.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace BackupScheduler
{
    /// <summary>
    /// Summary description for ConfigurationData.
    /// </summary>
    [Serializable()]
    public class ConfigurationData : ISerializable, IListViewTarget, IDeserializationCallback
    {
        /// <summary>
        /// Version written by GetObjectData; SetObjectData compares a stored version against it, so
        /// stored data with a higher number takes the schema exception path while equal or lower
        /// numbers load.
        /// </summary>
        protected const int m_nSchemaVersion = 1;

        /// <summary>
        /// Index order here is the order of the BackupSetN keys read from the INI file and the row
        /// order the list view asks for.
        /// </summary>
        protected ArrayList m_configArray = new ArrayList();

        // Win32 profile constants
        private const string IDS_GENERAL_SECTION		        = "General";
        private const string IDS_NUMSETS_VALUE		            = "BackupSets";
        /// <summary>
        /// Key name pattern in the General section; sets are numbered from 1, so loop index 0 reads
        /// key BackupSet1.
        /// </summary>
        private const string IDS_BACKUPSET_VALUE		        = "BackupSet{0}";

        /// <summary>
        /// ConfigurationData Class constructor.
        /// </summary>
        public ConfigurationData()
        {
        }

        /// <summary>
        /// Constructor for deserialization.
        /// </summary>
        /// <param name="info">SerializationInfo object.</param>
        /// <param name="ctxt">StreamingContext object.</param>
        public ConfigurationData(SerializationInfo info, StreamingContext ctxt)
        {
            // The stored list replaces the empty one created by the field initializer.
            this.SetObjectData(info, ctxt);
        }

        /// <summary>
        /// Used during deserialization of this object.
        /// </summary>
        /// <param name="info">SerializationInfo object.</param>
        /// <param name="ctxt">StreamingContext object.</param>
        public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            int nSchemaVersion = 0;
            // The version is read first so that newer data is caught before the list itself is
            // touched.
            nSchemaVersion = (int)info.GetValue("SchemaVersion", typeof(int));
            if (nSchemaVersion > m_nSchemaVersion)
            {
                // Reached only for a newer stored version, for example stored 2 against a current
                // 1.
                CustomExceptions.ThrowSchemaException(this.GetType(), nSchemaVersion, m_nSchemaVersion);
            }

            // The stored list replaces the whole field; its items are restored by their own type's
            // serialization.
            m_configArray = (ArrayList)info.GetValue("ConfigurationArray", typeof(ArrayList));
        }

        /// <summary>
        /// Called from the ISerializable interface to serialize this object.
        /// </summary>
        /// <param name="info">SerializationInfo object.</param>
        /// <param name="ctxt">StreamingContext object.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Write serialization info
            info.AddValue("SchemaVersion", m_nSchemaVersion);
            // These key names must match the ones SetObjectData reads back.
            info.AddValue("ConfigurationArray", m_configArray);
        }

        // Mandatory member of IDeserializationCallback; nothing to do here.
        void IDeserializationCallback.OnDeserialization(Object sender)
        {
        }

        public bool InitializeDataFromINIFile(string strINIFile)
        {
            bool bSuccess = false;
            int nNumSets = 0;
            string strBackupSection = "";
            string strName = "";
            string strError = "";
            ConfigurationItem configItem = null;
            
            try
            {
                // The old list is dropped before loading; on failure the method returns false but
                // keeps the items already added, including the one whose load failed.
                m_configArray = new ArrayList();

                // Ensure INI file exists.
                if (!File.Exists(strINIFile))
                {
                    strError = string.Format("Cannot locate the INI file '{0}'.", strINIFile);
                    throw new Exception(strError);
                }

                // The default of -1 marks a missing key; a count of 0 or any other negative value
                // skips the loop and the load succeeds with an empty list.
                if ((nNumSets = Win32.GetPrivateProfileInt(IDS_GENERAL_SECTION, IDS_NUMSETS_VALUE, -1, strINIFile)) == -1)
                {
                    throw new Exception("Cannot determine NumSets value in INI file.");
                }

                for (int i = 0; i < nNumSets; i++)
                {
                    configItem = new ConfigurationItem();
                    if (configItem == null)
                    {
                        throw new Exception("Out of memory");
                    }
                    // The item is added before its name is read, which is why a failed set still
                    // remains in the list.
                    m_configArray.Add(configItem);

                    // For i = 2 this builds the key BackupSet3.
                    strBackupSection = System.String.Format(IDS_BACKUPSET_VALUE, (i +1));
                    // A return of 0 is treated as a missing name for that set and aborts the whole
                    // load.
                    if( ConfigurationItem.GetPrivateProfileString(IDS_GENERAL_SECTION, strBackupSection, "", ref strName, strINIFile)== 0 )
                    {
                        strError = string.Format("Cannot determine BackupSet{0} name in INI file.", (i +1));
                        throw new Exception(strError);
                    }
                    configItem.Name = strName;

                    // Get data from INI file.
                    if (!configItem.InitializeDataFromINIFile(strINIFile))
                    {
                        strError = string.Format("Failed to obtain data for the '{0}' Profile from the INI file.", strName);
                        throw new Exception(strError);
                    }

                    // Now get any other info from registry.  The INI file part gets created
                    // when our Profile Wizard is run, but the registry may have been deleted
                    // if this is a new install of this app.
                    configItem.LoadConfigFromRegistry();
                }
                // Reached only when every set has loaded its INI and registry data.
                bSuccess = true;
            }
            catch (Exception ex)
            {
                // Every failure above ends here; the caller sees only false, and the message is
                // traced only when the error level is enabled.
                if (MainForm.GetTraceSwitch().TraceError)
                {
                    Trace.WriteLine(ex.Message + ex.StackTrace);
                }
            }
            return bSuccess;
        }

        public ConfigurationItem GetConfiguration(int nIndex)
        {
            ConfigurationItem configItem = null;

            // An out-of-range index yields null rather than an exception, which the list view
            // methods rely on.
            if (nIndex >= 0 && nIndex < m_configArray.Count)
            {
                configItem = (ConfigurationItem)m_configArray[nIndex];
            }
            return configItem;
        }

        /// <summary>
        /// Cursor-style walk: start nIndex at 0 and call until null; with two items the calls
        /// return item 0 (nIndex 1), item 1 (nIndex 2), then null with nIndex left at 2.
        /// </summary>
        public ConfigurationItem GetNextConfiguration(ref int nIndex)
        {
            ConfigurationItem configItem = null;

            if (nIndex >= 0 && nIndex < m_configArray.Count)
            {
                configItem = (ConfigurationItem)m_configArray[nIndex];
                nIndex++;
            }
            return configItem;
        }

        public void RemoveConfiguration(ConfigurationItem configItemRemove)
        {
            ConfigurationItem configItemLoop = null;

            for (int i = 0; i < m_configArray.Count; i++)
            {
                configItemLoop = (ConfigurationItem)m_configArray[i];
                // Reference comparison, so only that exact object matches; only the first match is
                // removed and an unknown item leaves the list unchanged.
                if (configItemLoop == configItemRemove)
                {
                    // Delete the log file, if any.
                    FileUtils.DeleteFile(configItemRemove.LogFileName);
                    // The log file is deleted before the item leaves the list.
                    m_configArray.RemoveAt(i);
                    break;
                }
            }
        }

        public void AddConfiguration(ConfigurationItem configItem)
        {
            // No duplicate or null check; the same item can be added twice.
            m_configArray.Add(configItem);
        }

        public void CalculateNextScheduledTimes()
        {
            ConfigurationItem configItem = null;

            for (int i = 0; i < m_configArray.Count; i++)
            {
                configItem = (ConfigurationItem)m_configArray[i];
                // Null entries, which AddConfiguration does not prevent, are skipped.
                if (configItem != null)
                {
                    configItem.CalculateNextScheduledTime();
                }
            }
        }

        public int Count
        {
            get
            {
                return m_configArray.Count;
            }
        }

        #region IListViewTarget Members

        // Provide the column details for this object.
        public CustomListViewColumnInfoArrayList GetColumnDetails(int nListWidth, ref bool bAllowSorting)
        {
            CustomListViewColumnInfoArrayList arrayColumnInfo = new CustomListViewColumnInfoArrayList();
            int mult = 0;

            // Sorting is always offered for this list.
            bAllowSorting = true;

            // Integer division: a width of 700 gives mult 20, so Name 100, Enabled 60, Last Backed
            // Up 140, revolve columns 120 each, Errors 40, Next Backup Due 140; a width below 35
            // gives mult 0 and zero-width columns.
            mult = nListWidth/35;

            // The Type passed with each column tells the list how to compare values when sorting,
            // such as dates versus numbers.
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Name", 5*mult, HorizontalAlignment.Left, System.Type.GetType("System.String")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Enabled", 3*mult, HorizontalAlignment.Left, System.Type.GetType("System.String")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Last Backed Up", 7*mult, HorizontalAlignment.Left, System.Type.GetType("System.DateTime")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Last Weekly Revolve", 6*mult, HorizontalAlignment.Left, System.Type.GetType("System.DateTime")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Last Monthly Revolve", 6*mult, HorizontalAlignment.Left, System.Type.GetType("System.DateTime")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Errors", 2*mult, HorizontalAlignment.Right, System.Type.GetType("System.Int32")));
            arrayColumnInfo.Add(new CustomListViewColumnInfo("Next Backup Due", 7*mult, HorizontalAlignment.Left, System.Type.GetType("System.DateTime")));

            return arrayColumnInfo;
        }

        // Ask the objects contained in this object for the number of rows we have.
        public int GetNumRows()
        {
            // One row per configuration item, matching the indexes GetConfiguration accepts.
            return m_configArray.Count;
        }

        // Ask this object for the value of the given column, for the list object at the given row.
        public string GetListValue(int nRow, int nCol)
        {
            ConfigurationItem configItem = null;
            string strItem = "";
           
            try
            {
                configItem = this.GetConfiguration(nRow);

                if (configItem != null)
                {
                    // Column numbers follow the order the columns are added in GetColumnDetails;
                    // any other number leaves the empty string.
                    switch (nCol)
                    {
                        case 0:
                            strItem = configItem.Name;
                            break;
                        case 1:
                            strItem = configItem.Enabled ? "Yes" : "No";
                            break;
                        case 2:
                            // Dates show abbreviated day and month names with minutes and a
                            // literal :00 for seconds; an unset value, as judged by
                            // DateTimeUtils.IsNull, shows Never.
                            strItem = DateTimeUtils.IsNull(configItem.LastBackedUpTime) ? "Never" : configItem.LastBackedUpTime.ToString("ddd d MMM yyyy HH:mm:00");
                            break;
                        case 3:
                            strItem = DateTimeUtils.IsNull(configItem.LastWeeklyRevolveDone) ? "Never" : configItem.LastWeeklyRevolveDone.ToString("ddd d MMM yyyy HH:mm:00");
                            break;
                        case 4:
                            strItem = DateTimeUtils.IsNull(configItem.LastMonthlyRevolveDone) ? "Never" : configItem.LastMonthlyRevolveDone.ToString("ddd d MMM yyyy HH:mm:00");
                            break;
                        case 5:
                            // An error count of -1 is shown as n/a instead of a number.
                            strItem = (configItem.NumErrors == -1) ? "n/a" : configItem.NumErrors.ToString();
                            break;
                        case 6:
                            strItem = DateTimeUtils.IsNull(configItem.NextScheduledTime) ? "Never" : configItem.NextScheduledTime.ToString("ddd d MMM yyyy HH:mm:00");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (MainForm.GetTraceSwitch().TraceError)
                {
                    Trace.WriteLine(ex.Message + ex.StackTrace);
                }
            }
            // Empty text is returned for an out-of-range row, an unknown column or any failure.
            return strItem;
        }

        public object GetListTag(int nRow)
        {
            ConfigurationItem configItem = null;

            try
            {
                configItem = this.GetConfiguration(nRow);
            }
            catch (Exception ex)
            {
                if (MainForm.GetTraceSwitch().TraceError)
                {
                    Trace.WriteLine(ex.Message + ex.StackTrace);
                }
            }

            // The tag is the item itself, or null for an out-of-range row, so a caller can map a
            // list entry back to its configuration.
            return configItem;
        }

        public Font GetListItemFont(int nRow)
        {
            // A new Font is built on every call; disabled sets are drawn in italic.
            Font font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
            ConfigurationItem configItem = null;

            try
            {
                configItem = this.GetConfiguration(nRow);

                if (configItem != null)
                {
                    if (!configItem.Enabled)
                    {
                        // The regular font is disposed before being replaced so only the returned
                        // font remains live.
                        font.Dispose();
                        font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((System.Byte)(0)));
                    }
                }
            }
            catch (Exception ex)
            {
                if (MainForm.GetTraceSwitch().TraceError)
                {
                    Trace.WriteLine(ex.Message + ex.StackTrace);
                }
            }

            // The caller receives a fresh Font on each call and owns its disposal.
            return font;
        }

        #endregion
    }
}
