/*
 * Holds the settings of an event source driven by an assigner function: the function id, its
 * display name, whether its regular is ignored, and a path name looked up from the engine for
 * path-based functions. A static list of path regularities, built from the build options, decides
 * two things. It sets whether the user may pick a regular (CanSpecifyRegular), and whether
 * requestFunctionPathName looks up a PathLabel name through a shared assigner control. Incoming
 * settings arrive through UpdateFromEventArgs. User actions, such as choosing a menu node,
 * toggling IgnoreRegular or picking a new regular, build complete args with one value changed and
 * hand them to the settings committer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;

namespace PRIRORA.ViewModel.Events
{
    public class FunctionEventSourceSettings : EventSourceSettings, IFunctionEventModuleSettings, INotifyPropertyChanged
    {
        /// <summary>
        /// Built once when the type is initialised, so later changes to the Options flags have no
        /// effect. With every option false the list is Route, AutoMix, Matrix, FrontPanelString.
        /// HasDryPaths adds each Dry variant right after its plain one, and each other flag appends
        /// one entry at the end.
        /// </summary>
        private static readonly List<AssignerRegularity> s_specifiableRegularities =
            new[] { AssignerRegularity.Route }
            .Concat(Options.Options.HasDryPaths ? new[] { AssignerRegularity.DryRoute } : Enumerable.Empty<AssignerRegularity>())
            .Concat(new[] { AssignerRegularity.AutoMix })
            .Concat(Options.Options.HasDryPaths ? new[] { AssignerRegularity.DryAutoMix } : Enumerable.Empty<AssignerRegularity>())
            .Concat(new[] { AssignerRegularity.Matrix })
            .Concat(Options.Options.HasDryPaths ? new[] { AssignerRegularity.DryMatrix } : Enumerable.Empty<AssignerRegularity>())
            .Concat(new[] { AssignerRegularity.FrontPanelString })
            .Concat(Options.Options.HasDryPaths ? new[] { AssignerRegularity.DryFrontPanelString } : Enumerable.Empty<AssignerRegularity>())
            .Concat(Options.Options.HasMatrices ? new[] { AssignerRegularity.AnilloMatrix } : Enumerable.Empty<AssignerRegularity>())
            .Concat(Options.Options.HasTalkbackPaths ? new[] { AssignerRegularity.Talkback } : Enumerable.Empty<AssignerRegularity>())
            .Concat(Options.Options.HasSoloBussesAndChans ? new[] { AssignerRegularity.SoloBusOrChan } : Enumerable.Empty<AssignerRegularity>())
            .Concat(Options.Options.HasTrackBusPaths ? new[] { AssignerRegularity.TrackBus } : Enumerable.Empty<AssignerRegularity>())
            .Concat(Options.Options.HasMixMinusPaths ? new[] { AssignerRegularity.MixMinusControl } : Enumerable.Empty<AssignerRegularity>())
            .ToList();

        /// <summary>
        /// Shared across instances, so settings with the same event and module routing ids reuse
        /// one assigner control.
        /// </summary>
        private static Dictionary<ControlId, AssignerLib.EventAssignerControl> s_pathNameControls =
            new Dictionary<ControlId, AssignerLib.EventAssignerControl>();

        /// <summary>
        /// Limits the DisplayChanged subscription to once per instance.
        /// </summary>
        private bool m_handlerEnabled = false;

        #region FunctionId
        private NetworkFunctionId m_funcId = null;
        public NetworkFunctionId FunctionId
        {
            get { return m_funcId; }
            set
            {
                // Null and equal values are ignored. Once set, FunctionId cannot be cleared
                // through this setter, which keeps it non-null for requestFunctionPathName.
                if (value != null &&
                    !value.Equals(m_funcId))
                {
                    m_funcId = value;
                    OnPropertyChanged("FunctionId");
                    // CanSpecifyRegular is derived from FunctionId, so its bindings are told to
                    // read it again.
                    OnPropertyChanged("CanSpecifyRegular");
                    requestFunctionPathName();
                }
            }
        }
        public bool CanSpecifyRegular
        {
            // The NetworkFunctionId goes to the FunctionId overload, which returns false for null.
            get { return IsSpecifiableRegularity(FunctionId); }
        }
        public bool IsSpecifiableRegularity(AssignerRegularity regularity)
        {
            return s_specifiableRegularities.Contains(regularity);
        }
        public bool IsSpecifiableRegularity(FunctionId functionId)
        {
            return functionId != null && IsSpecifiableRegularity(functionId.Regularity);
        }
        #endregion // FunctionId

        #region DisplayName
        private string m_displayName = null;
        public string DisplayName
        {
            get { return m_displayName; }
            set
            {
                // As with FunctionId, null is ignored, so DisplayName cannot be cleared once set.
                if (value != null &&
                    !value.Equals(m_displayName))
                {
                    m_displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
        #endregion // DisplayName

        #region IgnoreRegular
        private bool m_ignoreRegular = false;
        public bool IgnoreRegular
        {
            get { return m_ignoreRegular; }
            set
            {
                if (value != m_ignoreRegular)
                {
                    m_ignoreRegular = value;
                    OnPropertyChanged("IgnoreRegular");
                }
            }
        }
        #endregion // IgnoreRegular

        #region PathName
        private string m_pathName;
        public string PathName
        {
            get { return m_pathName; }
            set
            {
                if (m_pathName == null ||
                    !m_pathName.Equals(value))
                {
                    m_pathName = value;
                    OnPropertyChanged("PathName");
                }
            }
        }
        #endregion // PathName

        private void requestFunctionPathName()
        {
            // Cleared first. It stays empty for functions whose regularity is not in the
            // specifiable list or whose Regular is 0 or less.
            PathName = "";
            ControlId controlId = new ControlId("FunctionSourcePathName",
                AssignerRegularity.eventSourceSetting, EventRoutingId, ModuleRoutingId);
            if (!s_pathNameControls.ContainsKey(controlId))
            {
                s_pathNameControls[controlId] = new AssignerLib.EventAssignerControl(controlId);
            }

            if (!m_handlerEnabled)
            {
                // First time.
                s_pathNameControls[controlId].DisplayChanged += registerNamesFromFunctionId;
                m_handlerEnabled = true;
            }

            // For example, a Route function with Regular 5 is bound to PathLabel on Route 5 and
            // gets a name, while a function of any unlisted regularity gets none.
            if (s_specifiableRegularities.Contains(FunctionId.Regularity) && FunctionId.Regular > 0)
            {
                AssignerLib.Assigner.TheAssigner.AssignById(
                    controlId,
                    AssignerControlLocation.ui,
                    new FunctionId("PathLabel", FunctionId.Regularity, FunctionId.Regular, 0),
                    AssignerFunctionLocation.engine);
                s_pathNameControls[controlId].RefreshDisplay();
            }
        }

        private void registerNamesFromFunctionId(object sender, ValueEventArgs e)
        {
            // Display args of any other type are ignored.
            NameDisplayValueEventArgs convertedArgs = (e as NameDisplayValueEventArgs);
            if (convertedArgs != null)
            {
                PathName = convertedArgs.LongName;
            }
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // By the semantics of is, this is also true for subclasses of the args type.
            return eventArgs is FunctionEventSourceSettingsValueEventArgs;
        }

        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

            FunctionEventSourceSettingsValueEventArgs convertedArgs = eventArgs
                as FunctionEventSourceSettingsValueEventArgs;
            if (convertedArgs != null)
            {
                // FunctionId is applied first, so its path-name request and CanSpecifyRegular
                // notification happen before DisplayName changes. A null FunctionId in the args
                // leaves the previous one in place.
                FunctionId = convertedArgs.FunctionId;
                DisplayName = convertedArgs.DisplayName;
                IgnoreRegular = convertedArgs.IgnoreRegular;
            }
        }

        public IEnumerable<MenuListNode> AssembleFunctionsMenu()
        {
            // Every instance gets the same event-source menu from the MenuListsManager singleton.
            return Singleton<MenuListsManager>.Instance.AssembleEventSourceMenu();
        }
	
        public void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode)
        {
            // A null node sends a null function id and an empty display name. For listed path
            // regularities the plain DisplayName is sent; otherwise the context comes first. For
            // example, ContextDisplay "A" with an empty DisplayNameWithContext and DisplayName "B"
            // gives "A: B". IgnoreRegular is reset to false for the newly chosen function.
            FunctionEventSourceSettingsValueEventArgs funcSourceArgs =
                new FunctionEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, funcNode?.Item.GetFunctionId(),
                funcNode != null
                ? (IsSpecifiableRegularity(funcNode.Item.GetFunctionId())
                    ? funcNode.Item.DisplayName
                    : ((string.IsNullOrEmpty(funcNode.Item.ContextDisplay)
                        ? string.Empty
                        : funcNode.Item.ContextDisplay + ": ")
                        + (string.IsNullOrEmpty(funcNode.Item.DisplayNameWithContext)
                            ? funcNode.Item.DisplayName
                            : funcNode.Item.DisplayNameWithContext)))
                : "",
                false, SourceStatusIsIgnored, SourceIsEventTally);
            // Without a committer, the settings are not sent.
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(funcSourceArgs);
            }
        }

        public void SendNewSettingsFromTogglingIgnoreRegular()
        {
            // Sends the inverted IgnoreRegular with everything else unchanged; the property itself
            // is not changed here.
            FunctionEventSourceSettingsValueEventArgs funcSourceArgs =
                new FunctionEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, FunctionId, DisplayName, !IgnoreRegular,
                SourceStatusIsIgnored, SourceIsEventTally);
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(funcSourceArgs);
            }
        }

        /// <summary>
        /// FunctionId must already be set. Name, regularity, index and location are kept and only
        /// the regular is replaced; for example, Route 2 becomes Route 7 for newRegular 7.
        /// </summary>
        public void SendNewSettingsFromNewRegular(int newRegular)
        {
            NetworkFunctionId newFunctionId = new NetworkFunctionId(FunctionId.Name,
                FunctionId.Regularity, newRegular, FunctionId.Index, FunctionId.Location);
            FunctionEventSourceSettingsValueEventArgs funcSourceArgs =
                new FunctionEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, newFunctionId, DisplayName, IgnoreRegular,
                SourceStatusIsIgnored, SourceIsEventTally);
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(funcSourceArgs);
            }
        }

        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            // Only the source-status flag differs from the current settings.
            FunctionEventSourceSettingsValueEventArgs funcSourceArgs =
                new FunctionEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, FunctionId, DisplayName, IgnoreRegular,
                eventIgnoresSourceStatus, SourceIsEventTally);
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(funcSourceArgs);
            }
        }

        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // IsEnabled is the inverse of the flag passed in; for example, eventModuleDisabled
            // true sends IsEnabled false.
            FunctionEventSourceSettingsValueEventArgs funcSourceArgs =
                new FunctionEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                !eventModuleDisabled, State, FunctionId, DisplayName, IgnoreRegular,
                SourceStatusIsIgnored, SourceIsEventTally);
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(funcSourceArgs);
            }
        }
    }
}
