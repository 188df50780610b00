/*
 * Holds a file name plus configuration and options data, and defines their serialization.
 * GetObjectData writes a schema version and then the two data objects. The deserialization
 * constructor hands off to SetObjectData, which checks that version before it reads the same keys
 * back.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BackupScheduler
{
	[Serializable()]
	public class Document : ISerializable, IDeserializationCallback
	{
		protected const int m_nSchemaVersion = 1;
		public const string m_strDefaultExtension = ".bsc";

		/// <summary>
		/// GetObjectData does not write this field, so a deserialized Document keeps the empty
		/// default.
		/// </summary>
		protected string m_strFileName = "";

		protected ConfigurationData m_configData = new ConfigurationData();
		protected OptionsData m_optionsData = new OptionsData();

        public string FileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }
        public ConfigurationData ConfigurationData
        { get { return m_configData; } }
        public OptionsData OptionsData
        { get { return m_optionsData; } }

		public Document()
		{ }

        public Document(SerializationInfo info, StreamingContext ctxt)
        {
            SetObjectData(info, ctxt);
		}

        #region ISerializable Members

        public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            int nSchemaVersion=0;

            nSchemaVersion = (int)info.GetValue("SchemaVersion", typeof(int));

            // Example: a stored version 2 against this class's 1 goes to ThrowSchemaException,
            // while stored 1 or 0 continues loading.
            if (nSchemaVersion > Document.m_nSchemaVersion)
                CustomExceptions.ThrowSchemaException(
                    this.GetType(), nSchemaVersion, Document.m_nSchemaVersion
                );

            // These keys must match those written in GetObjectData, and GetValue throws when a key
            // is absent.
            m_configData = (ConfigurationData)info.GetValue("ConfigurationData", typeof(ConfigurationData));
            m_optionsData = (OptionsData)info.GetValue("OptionsData", typeof(OptionsData));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("SchemaVersion",Document.m_nSchemaVersion);

            info.AddValue("ConfigurationData",m_configData);
            info.AddValue("OptionsData",m_optionsData);
        }

        #endregion

        #region IDeserializationCallback Members

        void IDeserializationCallback.OnDeserialization(Object sender)
        {
        }

        #endregion
    }
}
