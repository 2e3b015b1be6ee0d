using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LicenceManagerArgs;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.AudioServer.LicenceManager
{
    /// <summary>
    /// The audio server's licence manager (reached through <c>Singleton&lt;LicenceManager&gt;</c>): it holds the
    /// console's licences and answers which features they grant, through the functions the menus look up:
    /// "LicensedFeatures" (Instance; 160's LicenceViewer, read by 196's LicensedFeaturesViewModel and 151's setup menu),
    /// the licence page's list "DisplayLicenceDetails" and its buttons "ExportLicence", "ImportLicence",
    /// "ExportConsoleIdForLicence", "DeleteExpiredLicences" and "DeleteInvalidLicences" (Regular; 196's
    /// LicenceDetailsViewModel), and the status strip's "ExpiredLicencesStatus" LED (Monitoring; 167).
    /// A feature (or processing pack) is licensed only by a held licence for it that is valid and active. The licences
    /// and the console's licence id would come from the console's licence store, which this build does not have, and
    /// no licence key can be read here (an import is refused): so no licence is held, every feature reads unlicensed
    /// and the console has no licence id.
    /// </summary>
    public sealed class LicenceManager
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LicenceManager", SourceLevels.Information);

        private readonly object m_lock = new object();
        private readonly List<LicenceDetailDisplayValues> m_licences = new List<LicenceDetailDisplayValues>();
        private readonly string m_consoleId = string.Empty;
        private readonly List<AssignerFunction> m_functions = new List<AssignerFunction>();
        private DisplayFunction m_licensedFeatures;
        private DisplayFunction m_licenceDetails;
        private ReadonlyLedAssignerFunction m_expiredLicencesStatus;

        private LicenceManager()
        {
        }

        /// <summary>Makes the licence functions (once) and shows the licences held.</summary>
        public void Initialise()
        {
            lock (m_lock)
            {
                if (m_licensedFeatures != null)
                    return;
                m_licensedFeatures = new DisplayFunction("LicensedFeatures", AssignerRegularity.Instance, LicensedFeaturesValue());
                m_licenceDetails = new DisplayFunction("DisplayLicenceDetails", AssignerRegularity.Regular, LicenceDetailsValue());
                m_expiredLicencesStatus = new ReadonlyLedAssignerFunction("ExpiredLicencesStatus", AssignerRegularity.Monitoring, 0, 0, ExpiredLicencesLed());
                m_functions.Add(Button("ExportLicence", ExportLicenceDetails));
                m_functions.Add(Button("ImportLicence", ImportLicence));
                m_functions.Add(Button("ExportConsoleIdForLicence", ExportConsoleId));
                m_functions.Add(Button("DeleteExpiredLicences", () => DeleteLicences(licence => licence.Expired)));
                m_functions.Add(Button("DeleteInvalidLicences", () => DeleteLicences(licence => !licence.Valid)));
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Licence manager started: {0} licence(s) held.", m_licences.Count);
        }

        /// <summary>
        /// Whether a held licence grants the feature of this name: one that is valid and active (perpetual, or started
        /// and not expired, as the licence page shows it).
        /// </summary>
        internal bool IsFeatureLicensed(string feature)
        {
            lock (m_lock)
            {
                return m_licences.Any(licence => licence.Feature == feature && licence.Valid
                    && (licence.IsPerpetualLicence || (licence.StartDate <= DateTime.Today && !licence.Expired)));
            }
        }

        private static EventTriggerSwitchAssignerFunction Button(string name, Action action)
        {
            return new EventTriggerSwitchAssignerFunction(name, AssignerRegularity.Regular, 0, 0, null, action, LedStatus.On, LedStatus.Off);
        }

        private LicensedFeaturesValueEventArgs LicensedFeaturesValue()
        {
            return new LicensedFeaturesValueEventArgs
            {
                LicensedFeatures = Enum.GetValues(typeof(LicensedFeature)).Cast<LicensedFeature>().Where(feature => IsFeatureLicensed(feature.ToString())).ToList()
            };
        }

        private LicenceDetailsListValueEventArgs LicenceDetailsValue()
        {
            lock (m_lock)
            {
                return new LicenceDetailsListValueEventArgs(m_consoleId, m_licences);
            }
        }

        private LedStatus ExpiredLicencesLed()
        {
            lock (m_lock)
            {
                return m_licences.Any(licence => licence.Expired) ? LedStatus.On : LedStatus.Off;
            }
        }

        private void DeleteLicences(Predicate<LicenceDetailDisplayValues> match)
        {
            int removed;
            lock (m_lock)
            {
                removed = m_licences.RemoveAll(match);
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "{0} licence(s) deleted.", removed);
            if (removed == 0)
                return;

            m_licenceDetails.SendToDisplays(LicenceDetailsValue());
            m_licensedFeatures.SendToDisplays(LicensedFeaturesValue());
            m_expiredLicencesStatus.SendLedStatusToDisplays(ExpiredLicencesLed());
            Singleton<SystemAudioProcessingPack>.Instance.ApplyPackLicences(true);
        }

        /// <summary>No licence key can be read here, so an import is refused and no licence is added.</summary>
        private void ImportLicence()
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, "Licence import refused: no licence key can be read.");
            StatusBar.SendMessage(new ErrorMsgEventArgs("Unable to import licence keys.", MsgAssignerArgs.StatusMessageDuration.Long));
        }

        private void ExportLicenceDetails()
        {
            var csv = new StringBuilder("Console ID," + m_consoleId + ",\n");
            csv.Append("Key,Feature,Start,Expiry,Valid,Expired,Perpetual,\n");
            lock (m_lock)
            {
                foreach (LicenceDetailDisplayValues licence in m_licences)
                {
                    csv.AppendFormat("{0},{1},{2:dd MMM yyyy HH:mm},{3:dd MMM yyyy HH:mm},{4},{5},{6},\n",
                        licence.Key, licence.Feature, licence.StartDate, licence.ExpiryDate, licence.Valid, licence.Expired, licence.IsPerpetualLicence);
                }
            }
            ExportToRemovableDrive("LicenceDetails.csv", csv.ToString());
        }

        private void ExportConsoleId()
        {
            if (string.IsNullOrEmpty(m_consoleId))
            {
                StatusBar.SendMessage(new ErrorMsgEventArgs("The console has no licence ID to export.", MsgAssignerArgs.StatusMessageDuration.Long));
                return;
            }
            ExportToRemovableDrive("ConsoleId.csv", "Console ID," + m_consoleId + ",\n");
        }

        /// <summary>Writes the file to the product's export folder on the first removable drive, as the setup menu's service page exports.</summary>
        private static void ExportToRemovableDrive(string fileName, string text)
        {
            try
            {
                DriveInfo drive = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
                if (drive == null)
                {
                    StatusBar.SendMessage(new ErrorMsgEventArgs("No removable drive found to export the licence data to.", MsgAssignerArgs.StatusMessageDuration.Long));
                    return;
                }
                string path = Path.Combine(drive.Name, SystemFilePaths.ProductExportRootDirName, "LicenceData");
                Directory.CreateDirectory(path);
                File.WriteAllText(Path.Combine(path, fileName), text);
                StatusBar.SendMessage(new StatusMsgEventArgs("Exported " + fileName + " to " + path, MsgAssignerArgs.StatusMessageDuration.Long));
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to export {0}: {1}", fileName, e);
                StatusBar.SendMessage(new ErrorMsgEventArgs("Failed to export " + fileName + ".", MsgAssignerArgs.StatusMessageDuration.Long));
            }
        }

        /// <summary>A function that shows the licence manager's value and takes no input.</summary>
        private sealed class DisplayFunction : AssignerFunction
        {
            public DisplayFunction(string name, AssignerRegularity regularity, ValueEventArgs initialValue)
                : base(name, regularity, 0, 0, DisplayAs.DisplayAsUnknown, initialValue, InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
