/*
 * Wires the licence page to the connected console's assigner. LoadInScope builds the list display
 * under the name "DisplayLicenceDetails" and creates one EventAssignerControl each for export,
 * import, console id export and the two deletions. It binds each of those controls, plus the
 * display's ControlId, to a named function on the console-connected assigner. The public action
 * methods trigger those functions by logging the request and then sending a press followed by a
 * release on the matching control. The action methods depend on LoadInScope having run, because
 * the event controls are only created there.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel.Licence
{
    public class LicenceDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Traces at Information level and above, which covers the TraceInformation call made
        /// before each request.
        /// </summary>
        private static readonly SeverityTraceSource Log = new GuiSeverityTraceSource(nameof(LicenceDetailsViewModel), System.Diagnostics.SourceLevels.Information);

        private EventAssignerControl m_exportLicenceDetails;
        private EventAssignerControl m_importLicenceDetails;
        private EventAssignerControl m_exportConsoleId;
        private EventAssignerControl m_deleteExpiredLicences;
        private EventAssignerControl m_deleteInvalidLicences;
        private readonly LicenceDetailsListDisplayViewModel m_licenceDetails;

        public LicenceDetailsViewModel()
        {
            // In design mode no child is created, so the list display and every event control stay
            // null.
            if (UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                return;

            AddChildren(m_licenceDetails = new LicenceDetailsListDisplayViewModel());
        }

        /// <summary>
        /// This is the same instance as the child added in the constructor, so LoadInScope builds
        /// and binds the control that the view displays.
        /// </summary>
        public LicenceDetailsListDisplayViewModel LicenceDetailsListDisplayViewModel => m_licenceDetails;

        public void ExportLicenceDetails()
        {
            Log.TraceInformation("User requested export of licence details data.");
            // A full press then release, as from a physical button, so every call delivers one
            // complete switch action to the bound function.
            m_exportLicenceDetails.Send(SwitchValueEventArgs.Press);
            m_exportLicenceDetails.Send(SwitchValueEventArgs.Release);
        }

        public void ImportLicenceDetails()
        {
            Log.TraceInformation("User requested import of licence keys.");
            m_importLicenceDetails.Send(SwitchValueEventArgs.Press);
            m_importLicenceDetails.Send(SwitchValueEventArgs.Release);
        }

        public void ExportConsoleId()
        {
            Log.TraceInformation("User requested export of console id data.");
            m_exportConsoleId.Send(SwitchValueEventArgs.Press);
            m_exportConsoleId.Send(SwitchValueEventArgs.Release);
        }

        /// <summary>
        /// Deletion is only requested through the assigner function; the displayed table changes
        /// only when a new list arrives through HandleDisplay.
        /// </summary>
        public void DeleteExpiredLicences()
        {
            Log.TraceInformation("User requested delete of expired licences.");
            m_deleteExpiredLicences.Send(SwitchValueEventArgs.Press);
            m_deleteExpiredLicences.Send(SwitchValueEventArgs.Release);
        }

        public void DeleteInvalidLicences()
        {
            Log.TraceInformation("User requested delete of invalid licences.");
            m_deleteInvalidLicences.Send(SwitchValueEventArgs.Press);
            m_deleteInvalidLicences.Send(SwitchValueEventArgs.Release);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The display is built through the caller's scope, while the event controls below take
            // only the scope's NamePrefix and are bound directly through the shared assigner.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                {
                                                    { LicenceDetailsListDisplayViewModel, "DisplayLicenceDetails" }
                                                });

            // The control name is the scope prefix plus a fixed suffix, so a prefix P. gives
            // P.ExportLicence. Regularity is Regular with both numbers 0, matching the FunctionId
            // it is bound to.
            m_exportLicenceDetails = new EventAssignerControl(assignerScope.NamePrefix + "ExportLicence", AssignerRegularity.Regular, 0, 0);
            AssignerLib.Assigner.TheAssigner.AssignById(m_exportLicenceDetails.Id,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("ExportLicence", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);

            m_importLicenceDetails = new EventAssignerControl(assignerScope.NamePrefix + "ImportLicence", AssignerRegularity.Regular, 0, 0);
            AssignerLib.Assigner.TheAssigner.AssignById(m_importLicenceDetails.Id,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("ImportLicence", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);

            // Binds the list display built above to the console's DisplayLicenceDetails function;
            // this is the only binding here that is not for an event control.
            AssignerLib.Assigner.TheAssigner.AssignById(LicenceDetailsListDisplayViewModel.ControlId,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("DisplayLicenceDetails", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);

            m_exportConsoleId = new EventAssignerControl(assignerScope.NamePrefix + "ExportConsoleId", AssignerRegularity.Regular, 0, 0);
            // The control name ends in ExportConsoleId, but the function it is bound to is
            // ExportConsoleIdForLicence.
            AssignerLib.Assigner.TheAssigner.AssignById(m_exportConsoleId.Id,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("ExportConsoleIdForLicence", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);

            m_deleteExpiredLicences = new EventAssignerControl(assignerScope.NamePrefix + "DeleteExpiredLicences", AssignerRegularity.Regular, 0, 0);
            AssignerLib.Assigner.TheAssigner.AssignById(m_deleteExpiredLicences.Id,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("DeleteExpiredLicences", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);

            m_deleteInvalidLicences = new EventAssignerControl(assignerScope.NamePrefix + "DeleteInvalidLicences", AssignerRegularity.Regular, 0, 0);
            // Each control is bound to the function of the same name, as with the other actions.
            AssignerLib.Assigner.TheAssigner.AssignById(m_deleteInvalidLicences.Id,
                                            AssignerControlLocation.OnConnectedConsole,
                                            new FunctionId("DeleteInvalidLicences", AssignerRegularity.Regular, 0, 0),
                                            AssignerFunctionLocation.ConsoleConnectedAssigner);
        }
    }
}
