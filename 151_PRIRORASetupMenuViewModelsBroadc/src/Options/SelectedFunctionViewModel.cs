/*
 * Represents one soft key slot, identified by a group and a position index, showing its display
 * name and index and tracking which network function is assigned there. It does not rename or swap
 * functions itself. Instead, setting DisplayName or calling RequestSwapFunctionMenuItem converts
 * the position to a configuration index and raises an event carrying the request. The
 * assigned-function map is replaced wholesale when CurrentAssignedFunctionsChanged receives
 * assignment arguments, and the displayed name follows DefaultDisplayName's input text.
 */
using System;
using System.Collections.Generic;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using MiscAssignerArgs = PRIRORA.NetworkTypes.MiscAssignerArgs;
using SoftKeysAssignerArgs = PRIRORA.NetworkTypes.SoftKeysAssignerArgs;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class SelectedFunctionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly int _index;
        private readonly SoftKeyGroupId _group;
        /// <summary>
        /// Keyed by group and then by position. It starts empty, so CurrentAssignedFunctionId
        /// yields null until the first assignment update arrives.
        /// </summary>
        private Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>> _currentAssignedFunctions;
        private readonly LabelDisplayViewModel _displayIndex;
        private readonly ValueDisplayStringViewModel _defaultDisplayName;
        private EventHandler<SoftKeysAssignerArgs.SoftKeyRequestRenameValueEventArgs> _displayNameChanged;
        private EventHandler<SoftKeysAssignerArgs.SoftKeyRequestSwapValueEventArgs> _functionSwapChanged;

        public SelectedFunctionViewModel(int i, SoftKeyGroupId group)
        {
            _currentAssignedFunctions = new Dictionary<SoftKeyGroupId, Dictionary<int, NetworkFunctionId>>();

            _index = i;
            _group = group;

            AddChildren(new UIFramework.ViewModel[]
                {
                    _defaultDisplayName = new ValueDisplayStringViewModel(),
                    _displayIndex = new LabelDisplayViewModel(),
                });

            DefaultDisplayName.InputTextChanged += DefaultDisplayNameInputTextChanged;
        }

        public int Index { get { return _index; } }
        public SoftKeyGroupId Group { get { return _group; } }
        public NetworkFunctionId CurrentAssignedFunctionId
        {
            get
            {
                // Both lookups are checked before indexing, so a missing group or a missing
                // position returns null instead of throwing KeyNotFoundException.
                return !_currentAssignedFunctions.ContainsKey(Group) || !_currentAssignedFunctions[Group].ContainsKey(Index) 
                    ? null 
                    : _currentAssignedFunctions[Group][Index];
            }
        }
        public LabelDisplayViewModel DisplayIndex { get { return _displayIndex; } }
        public ValueDisplayStringViewModel DefaultDisplayName { get { return _defaultDisplayName; } }
        public string DisplayName
        {
            get { return DefaultDisplayName.InputText; }
            // The setter only raises a rename request. The value read back changes only when
            // DefaultDisplayName's input text changes, which in turn raises PropertyChanged for
            // DisplayName.
            set { RequestRename(value); }
        }

        public event EventHandler<SoftKeysAssignerArgs.SoftKeyRequestRenameValueEventArgs> DisplayNameChanged
        {
            add { _displayNameChanged += value; }
            remove { _displayNameChanged -= value; }
        }

        public event EventHandler<SoftKeysAssignerArgs.SoftKeyRequestSwapValueEventArgs> FunctionSwapChanged
        {
            add { _functionSwapChanged += value; }
            remove { _functionSwapChanged -= value; }
        }

        public void RequestSwapFunctionMenuItem(MiscAssignerArgs.SoftKeyFunctionMenuItem funcMenuItem)
        {
            // The event carries the configuration index rather than the slot Index, so subscribers
            // receive the position in the group's configuration numbering.
            int cfgIndex = SoftKeyGroupIdUtils.GetSoftKeyIndexForConfigurationIndex(Group, Index);
            // With no subscriber, the null-conditional invoke does nothing and the request is
            // dropped.
            _functionSwapChanged?.Invoke(this, new SoftKeysAssignerArgs.SoftKeyRequestSwapValueEventArgs(Group, cfgIndex, funcMenuItem));
        }

        private void RequestRename(string newName)
        {
            int cfgIndex = SoftKeyGroupIdUtils.GetSoftKeyIndexForConfigurationIndex(Group, Index);
            _displayNameChanged?.Invoke(this, new SoftKeysAssignerArgs.SoftKeyRequestRenameValueEventArgs(Group, cfgIndex, newName));
        }

        public void CurrentAssignedFunctionsChanged(object o, ValueEventArgs e)
        {
            var eventArgs = e as SoftKeysAssignerArgs.SoftKeyFunctionAssignmentsValueEventArgs;
            // Any other ValueEventArgs type is ignored and leaves the previous map in place.
            if (eventArgs != null) _currentAssignedFunctions = eventArgs.GetNonNullFunctionIdDictionary();
        }

        private void DefaultDisplayNameInputTextChanged(object sender, EventArgs e) { OnPropertyChanged("DisplayName"); }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Control names are prefixed by the group name only; slots within one group are told
            // apart by the scope's Index, which the caller sets before each call.
            string groupName = SoftKeyGroupIdUtils.GetGroupName(_group);
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { DefaultDisplayName, groupName + "_DisplayName" },
                        { DisplayIndex, groupName + "_DisplayIndex" },
                    });
        }
    }
}
