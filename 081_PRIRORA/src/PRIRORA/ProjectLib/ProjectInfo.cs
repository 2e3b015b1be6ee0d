using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen;
using PRIRORA.UtilsLib;


namespace PRIRORA.ProjectLib
{
	[Serializable]
	public class ProjectInfo : FileSerializableObject<ProjectInfo>
	{
		public const int CurrentProjMajorVersion = 4;     // Default project major version. Legacy, should be able to read and write
		public const int CurrentProjMinorVersion = 1;     // '' minor version.		

		/// <summary>
		/// The file info is not serialized and is rebuilt from m_curfilePath in OnDeserialized.
		/// </summary>
		[NonSerialized]
		private FileInfo m_fileInfo;    // File info for project file.

		private readonly string m_curfilePath;      // Directory where this project should be loaded and saved.
		/// <summary>
		/// Part of equality and the hash code, together with FullPath. A project with no path gets
		/// Guid.Empty.
		/// </summary>
		private readonly Guid m_guid;                 // Identifier that changes every time the project is saved.

		// Zero if project has never been saved. Allows an application to tell whether someone else
		// has saved the project since it was last loaded.
		private int m_saveCount;

		/// <summary>
		/// Fields marked OptionalField may be absent in older streams. OnDeserialized replaces a
		/// missing list with an empty one.
		/// </summary>
		[OptionalField]
		private List<ClientInfo> m_clients;

		[OptionalField]
		private List<ProxyClientDetails> m_proxyClients = new List<ProxyClientDetails>();

		//V1 and V2-4
		[OptionalField]
		private HardwareConfiguration m_hardware;

		//V2-4: Enum definition of the model running this project
		[OptionalField]
		private Model m_systemModel;

		// Allows top-level templates to store a model type so it can be checked when drag and dropped
		[OptionalField]
		private bool m_isSystemTemplate;

		// Software versions from system above (with line breaks between each one) - V3
		[OptionalField]
		private string m_allSoftwareVersions;

		// Specific versions of the three main systems...
		[OptionalField]
		private string m_controlSoftwareVersion;

		[OptionalField]
		private string m_dspSoftwareVersion;

		[OptionalField]
		private string m_firmwareVersion;

		// Version of this file format. - V4
		private readonly int m_majorVersion = CurrentProjMajorVersion;
		private readonly int m_minorVersion = CurrentProjMinorVersion;

		public ProjectInfo(string projPath)
		{
			try
			{
				Init();

				//This accommodates the special case of a unsaved project.
				if (string.IsNullOrWhiteSpace(projPath))
				{
					m_fileInfo = null;
					m_guid = Guid.Empty;
					m_curfilePath = "";

					return;
				}

				m_curfilePath = projPath;
				m_fileInfo = new FileInfo(projPath);
				// A fresh Guid is made for each instance created from a path, so two instances for
				// the same path are not Equal.
				m_guid = Guid.NewGuid();
			}
			catch
			{
				m_fileInfo = null;
				m_guid = Guid.Empty;
				m_curfilePath = "";
			}
		}

		/// <summary>
		/// More of a clone than a copy.  Copies Several things but not the entire project.  I.E. not the properties and Components inside it.
		/// </summary>
		/// <param name="p">ProjectInfo</param>
		public ProjectInfo(ProjectInfo p)
		{
			// File info is rebuilt from the path, not shared. Lists, hardware and strings are
			// copied as references, so changes to the lists show in both objects.
			// m_isSystemTemplate is not copied and stays false.
			try
			{
				m_fileInfo = new FileInfo(p.m_curfilePath);
			}
			catch
			{
				m_fileInfo = null;
			}                                                                            

			m_guid = p.m_guid;
			m_saveCount = p.m_saveCount;
			m_majorVersion = p.m_majorVersion;
			m_minorVersion = p.m_minorVersion;
			m_curfilePath = p.m_curfilePath;
			m_clients = p.m_clients;                     
			m_proxyClients = p.m_proxyClients;
			m_hardware = p.m_hardware;				
			m_systemModel = p.m_systemModel;
			m_allSoftwareVersions = p.m_allSoftwareVersions;
			m_controlSoftwareVersion = p.m_controlSoftwareVersion;
			m_dspSoftwareVersion = p.m_dspSoftwareVersion;
			m_firmwareVersion = p.m_firmwareVersion;
		}

		public string Name
		{
			get { return m_fileInfo == null ? "" : m_fileInfo.Name; }
		}

		public int SaveCount
		{
			get { return m_saveCount; }
			set { m_saveCount = value; }
		}

		public int MajorVersion
		{
			get { return m_majorVersion; }
		}

		public int MinorVersion
		{
			get { return m_minorVersion; }
		}

		public List<ClientInfo> Clients
		{
			get { return m_clients; }
			set { m_clients = value; }
		}

		public List<ProxyClientDetails> ProxyClients
		{
			get { return m_proxyClients; }
			set { m_proxyClients = value; }
		}

		public HardwareConfiguration Hardware
		{
			get { return m_hardware; }
			set { m_hardware = value; }
		}

		public Model SystemModel
		{
			get { return m_systemModel; }
			set { m_systemModel = value; }
		}

		public string SystemSoftwareVersion
		{
			get { return m_allSoftwareVersions; }
			set { m_allSoftwareVersions = value; }
		}

		public bool IsSystemTemplate
		{
			get { return m_isSystemTemplate; }
			set { m_isSystemTemplate = value; }
		}

		public string FullPath
		{
			get { return m_fileInfo == null ? "" : m_fileInfo.FullName; }
		}

		public bool Exists
		{
			get
			{
				try
				{
					Refresh();
					// Returns false when there is no file info. Refresh does nothing on null, and
					// the resulting exception is caught.
					return m_fileInfo.Exists;
				}
				catch
				{
					return false;
				}
			}
		}

		public FileInfo GetFileInfo
		{
			get { return m_fileInfo; }
		}

		public Guid GetGuid()
		{
			return m_guid;
		}

		public void Refresh()
		{
			if (m_fileInfo != null) m_fileInfo.Refresh();
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			try
			{
				// Data with minor version 0 takes its model from the hardware record. If there is
				// no hardware, or its model is None, Model.UDB is used.
				if (m_minorVersion < 1)
				{
					//No Hardware? Use model 2
					SystemModel = (Hardware == null || Hardware.Model == Model.Unspecified) ? Model.UDB : Hardware.Model;
				}

				if (m_proxyClients == null)
				{
					m_proxyClients = new List<ProxyClientDetails>();
				}

				if (m_clients == null)
				{
					m_clients = new List<ClientInfo>();
				}

				if (string.IsNullOrWhiteSpace(m_curfilePath))
				{
					m_fileInfo = null;
					return;
				}

				m_fileInfo = new FileInfo(m_curfilePath);
			}
			catch (Exception)
			{
				m_fileInfo = null;
			}
		}

		public bool Equals(ProjectInfo p)
		{
			if (Object.ReferenceEquals(p, null))
			{
				return false;
			}

			if (p.GetType() != GetType())
			{
				return false;
			}

			// Two unsaved projects, with an empty path and Guid.Empty, compare as equal.
			return (FullPath == p.FullPath) && GetGuid().Equals(p.GetGuid());
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
			{
				return true;
			}

			return Equals(obj as ProjectInfo);
		}

		public override int GetHashCode()
		{
			// Built from the same two values as Equals, so equal objects always hash the same.
			return GetGuid().GetHashCode() ^ FullPath.GetHashCode();
		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Path=" + m_curfilePath);
			sb.AppendFormat("Version={0}.{1} GUID={2}\n", m_majorVersion, m_minorVersion, m_guid);

			return sb.ToString();
		}

		public string ToLogString()
		{
			var sb = new StringBuilder();
			sb.AppendLine("Path=" + m_curfilePath);
			sb.AppendFormat("Data version={0}.{1} GUID={2} Template={3}\n", m_majorVersion, m_minorVersion, m_guid,
				m_isSystemTemplate);
			sb.AppendFormat("System model={0} {1}", m_systemModel, m_controlSoftwareVersion);

			return sb.ToString();
		}

		public string ToDiagString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Saved Path=" + m_curfilePath);
			sb.AppendFormat("Version={0}.{1} GUID={2} Template={3}\n", m_majorVersion, m_minorVersion, m_guid,
				m_isSystemTemplate);
			sb.AppendLine("Saving system's software version strings:");
			sb.AppendFormat("{0}", m_allSoftwareVersions);
			sb.AppendLine();
			sb.AppendLine("Saving system's hardware details:");
			sb.AppendFormat("{0}", m_systemModel);

			// Major version 1 printed its client list from m_clients. Every other version uses
			// m_proxyClients, which OnDeserialized and the constructors keep from being null.
			if (m_majorVersion == 1)
			{
				// Old V1 project so we print version 1 items
				sb.AppendLine("V1 Clients:");
				if (m_clients != null)
				{
					foreach (ClientInfo client in m_clients)
					{
						sb.AppendLine("CLIENT: " + client);
					}
				}
			}
			else
			{
				// V2 and beyond we assume are the same

				sb.AppendLine("Clients:");
				foreach (ProxyClientDetails client in m_proxyClients)
				{
					sb.AppendLine("CLIENT: " + client);
				}
			}

			return sb.ToString();
		}

		private void Init()
		{
			m_clients = new List<ClientInfo>();
			m_proxyClients = new List<ProxyClientDetails>();
			m_hardware = null;
			m_systemModel = Model.Unspecified;

			m_allSoftwareVersions = "";
			m_controlSoftwareVersion = "";
			m_dspSoftwareVersion = "";
			m_firmwareVersion = "";
		}
	}
}
