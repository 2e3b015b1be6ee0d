/*
 * WCF service that answers remote queries about this machine: its name, model, control software
 * version, connection protocol versions and whether it should be hidden from users. The protocol
 * versions are fixed at construction. The host sets the model and version text afterwards, and one
 * lock guards them because the host's setters and the service calls can run on different threads.
 */
using System;
using System.Security.Policy;
using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;


namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF use this one object for every call, so callers read
    /// exactly the values the host set on it.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ServerNameService : KeepAliveService, IServerNameService
    {
        #region Member data...
        private static readonly SeverityTraceSource MyTraceSource = new SeverityTraceSource("ServerNameService", System.Diagnostics.SourceLevels.Warning);

        private string currentSoftwareText;
        private Model currentModel;
        private readonly int majorVersion;
        private readonly int minorVersion;
        /// <summary>
        /// Guards both currentModel and currentSoftwareText, not just the name its identifier
        /// suggests.
        /// </summary>
        private readonly object currentNameLock = new object();

        #endregion

        #region Constructor
        public ServerNameService(int protocolMajorVer, int protocolMinorVer)
        {
            majorVersion = protocolMajorVer;
            minorVersion = protocolMinorVer;
        }
        #endregion

        #region Public Properties

        public string CurrentName { get { return UtilsLib.ProcessUtil.MachineName; } }

        public Model CurrentModel
        {
            get
            {
                lock (currentNameLock)
                {
                    return currentModel;
                }
            }
            set
            {
                lock (currentNameLock)
                {
                    currentModel = value;
                }
            }
        }

        public string CurrentVersionString
        {
            get
            {
                lock (currentNameLock)
                {
                    return currentSoftwareText;
                }
            }
            set
            {
                lock (currentNameLock)
                {
                    currentSoftwareText = value;
                }
            }
        }

        /// <summary>
        /// Unlike the model and version text, this flag is a plain auto-property and is not read or
        /// written under the lock.
        /// </summary>
        public bool HideFromUser { get; set; }

        #endregion

        #region Public methods

        public string GetName()
        {
            return CurrentName;
        }

        public Model GetModel()
        {
            return CurrentModel;
        }

        public string GetControlSoftwareVersion()
        {
            return CurrentVersionString;
        }

        /// <summary>
        /// Returns the value passed to the constructor, which cannot change for the life of the
        /// service.
        /// </summary>
        public int GetConnectionProtcolMajorVersion()
        {
            return majorVersion;
        }

        public int GetConnectionProtcolMinorVersion()
        {
            return minorVersion;
        }

        public bool GetHideFromUser()
        {
            return HideFromUser;
        }
        #endregion
    }
}
