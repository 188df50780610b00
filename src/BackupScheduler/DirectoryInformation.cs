#region Using Directives

using System;
using System.Collections;
using System.Runtime.Serialization;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// One source folder of a profile: whether it is searched recursively and which file
	/// extensions (keys without the dot) are included or excluded.
	/// </summary>
	[Serializable]
	public class DirectoryInformation : ISerializable
	{
		#region Constants

		protected const int m_nSchemaVersion = 1;

		#endregion

		#region Member variables

		protected string	m_strDirectory = "";
		protected bool		m_bRecursive = false;
		protected Hashtable	m_IncludeExtensionsMap = new Hashtable();
		protected Hashtable	m_ExcludeExtensionsMap = new Hashtable();

		#endregion

		#region Constructors

		public DirectoryInformation()
		{
		}

		public DirectoryInformation(SerializationInfo info, StreamingContext ctxt)
		{
			SetObjectData(info, ctxt);
		}

		#endregion

		#region Properties

		public string Directory
		{
			get { return m_strDirectory; }
			set { m_strDirectory = value; }
		}

		public bool Recursive
		{
			get { return m_bRecursive; }
			set { m_bRecursive = value; }
		}

		public Hashtable IncludeExtensionsMap
		{
			get { return m_IncludeExtensionsMap; }
			set { m_IncludeExtensionsMap = value; }
		}

		public Hashtable ExcludeExtensionsMap
		{
			get { return m_ExcludeExtensionsMap; }
			set { m_ExcludeExtensionsMap = value; }
		}

		#endregion

		#region Serialization

		public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			int nSchemaVersion = (int)info.GetValue("SchemaVersion", typeof(int));

			if(nSchemaVersion > m_nSchemaVersion)
			{
				CustomExceptions.ThrowSchemaException(GetType(), nSchemaVersion, m_nSchemaVersion);
			}

			m_strDirectory			= (string)info.GetValue("Directory", typeof(string));
			m_bRecursive			= (bool)info.GetValue("Recursive", typeof(bool));
			m_IncludeExtensionsMap	= (Hashtable)info.GetValue("IncludeExtensionsMap", typeof(Hashtable));
			m_ExcludeExtensionsMap	= (Hashtable)info.GetValue("ExcludeExtensionsMap", typeof(Hashtable));
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("SchemaVersion", m_nSchemaVersion);
			info.AddValue("Directory", m_strDirectory);
			info.AddValue("Recursive", m_bRecursive);
			info.AddValue("IncludeExtensionsMap", m_IncludeExtensionsMap);
			info.AddValue("ExcludeExtensionsMap", m_ExcludeExtensionsMap);
		}

		#endregion

		#region Methods

		/// <summary>
		/// A copy with its own extension maps.
		/// </summary>
		public DirectoryInformation Clone()
		{
			DirectoryInformation dirInfo = (DirectoryInformation)MemberwiseClone();

			dirInfo.m_IncludeExtensionsMap = (Hashtable)m_IncludeExtensionsMap.Clone();
			dirInfo.m_ExcludeExtensionsMap = (Hashtable)m_ExcludeExtensionsMap.Clone();

			return dirInfo;
		}

		/// <summary>
		/// Splits "txt; .log;*.exe" at semicolons into "txt", "log", "exe": each entry is trimmed and
		/// cut after its last dot, empty entries are dropped.
		/// </summary>
		public static StringArrayList GetExtensionsList(string strExtensions)
		{
			StringArrayList strList = new StringArrayList();

			foreach(string strEntry in strExtensions.Split(';'))
			{
				string strExt = strEntry.Substring(strEntry.LastIndexOf('.') + 1).Trim();

				if(strExt.Length > 0)
				{
					strList.Add(strExt);
				}
			}

			return strList;
		}

		public static Hashtable GetExtensionsMap(string strExtensions)
		{
			Hashtable map = new Hashtable();

			foreach(string strExt in GetExtensionsList(strExtensions))
			{
				map[strExt] = 1;
			}

			return map;
		}

		/// <summary>
		/// The map's extensions, sorted and joined with semicolons.
		/// </summary>
		public static string GetExtensionsString(Hashtable map)
		{
			ArrayList keys = new ArrayList(map.Keys);

			keys.Sort();

			return String.Join(";", (string[])keys.ToArray(typeof(string)));
		}

		/// <summary>
		/// strExt as Path.GetExtension gives it (".txt" or ""). With include extensions only those
		/// are backed up ("*" meaning all), otherwise all but the excluded ones. Case is ignored.
		/// </summary>
		public bool BackupFileWithExtension(string strExt)
		{
			strExt = strExt.TrimStart('.');

			if(m_IncludeExtensionsMap.Count > 0)
			{
				return MapHasExtension(m_IncludeExtensionsMap, "*") || MapHasExtension(m_IncludeExtensionsMap, strExt);
			}

			return !MapHasExtension(m_ExcludeExtensionsMap, strExt);
		}

		private static bool MapHasExtension(Hashtable map, string strExt)
		{
			foreach(string strKey in map.Keys)
			{
				if(String.Compare(strKey, strExt, true) == 0)
				{
					return true;
				}
			}

			return false;
		}

		#endregion
	}
}
