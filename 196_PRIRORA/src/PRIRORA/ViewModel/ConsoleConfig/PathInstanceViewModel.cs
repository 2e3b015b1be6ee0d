using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.ConfigImportExport;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.RalneRen.Platform.SettingsViewer;

using PRIRORA.UIConfig;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    /// <summary>
    /// A data storage object that represents a single <see cref="PathType"/> instance - such as the information that
    /// would be needed to configure one "MX Mix-Minus" or one "Midi Input".
    /// </summary>
    public class PathInstanceViewModel : PRIRORA.UIFramework.ViewModel
    {
        private bool m_hasGlueLogicForDspRemoval;
        private bool m_nameOutputValid;
        private readonly string m_creationSalt;
        private readonly EventAssignerControl m_nameControl;

        #region Backing Data

        /// <summary>
        /// This is used to indicate which backing data model this object controls.
        /// </summary>
        private readonly PathInstanceViewModel m_backingData;

        /// <summary>
        /// Backing data associated with the cached FormatId[] of all Selectable Formats
        /// </summary>
        private FormatId[] m_previousSelectableFormats;

        /// <summary>
        /// Backing data associated with the cached PathType.
        /// </summary>
        private PathTypeDetailsViewModel m_pathType;

        /// <summary>
        /// Backing data associated with the cached default Format value as read from the Assigner.
        /// </summary>
        private ValueStorage<FormatId> m_storageFormat;

        /// <summary>
        /// Backing data associated with the cached DefaultRouteFeed value as read from the Assigner.
        /// </summary>
        private ValueStorage<BusFeedPoint> m_storageFeedType;

        /// <summary>
        /// Backing data associated with the cached name as read from the Assigner.
        /// </summary>
        private ValueStorage<string> m_storageName;

        /// <summary>
        /// Backing data associated with the cached HasNoDsp value as read from the Assigner.
        /// </summary>
        private ValueStorage<bool> m_storageHasNoDsp;

        /// <summary>
        /// Backing data associated with the cached BusControlAsRoutingDestEnabled value as read from the Assigner.
        /// </summary>
        private ValueStorage<bool> m_storageBusControlAsRoutingDestEnabled;

        #endregion

        #region Mutable Data

        /// <summary>
        /// Used for Path instances only, this is the currently allocated display number.
        /// </summary>
        private int m_displayNumber;

        /// <summary>
        /// Backing data associated with the Path Format Id.
        /// </summary>
        private FormatId m_format;

        /// <summary>
        /// Backing data associated with the Default Route Feed type.
        /// </summary>
        private BusFeedPoint m_feedType;

        /// <summary>
        /// Common name assigner number, for use of other type-instances that have collection of common name assigners (like Groups).
        /// </summary>
        private readonly int m_regular;

        /// <summary>
        /// The name of this Path Instance.
        /// </summary>
        private string m_name;

        /// <summary>
        /// Whether this Path instance is active, and to be regarded as having a DSP.  
        /// Can be null - which indicates that no HasNoDsp assigner state has been received.
        /// </summary>
        private bool? m_hasNoDsp;

        /// <summary>
        /// Whether this routing dest Path instance has its BusControl enabled.
        /// </summary>
        private bool m_busControlAsRoutingDestEnabled;

        /// <summary>
        /// Denotes whether this Path has been selected by the user (as opposed to be in edit mode).
        /// </summary>
        private bool m_isPathSelected;

        /// <summary>
        /// Whether the instance is newly created by the user.
        /// </summary>
        private bool m_isNew;

        /// <summary>
        /// Whether this path instance has been deleted or not.
        /// </summary>
        private bool m_wasDeleted;

        /// <summary>
        /// Whether this path instance has is being edited by the user or not.
        /// </summary>
        private bool m_isInEdit;

        /// <summary>
        /// Whether the UI that uses is is editable.
        /// </summary>
        private bool m_parentUiIsEditable;

        /// <summary>
        /// Whether this path instance has pending backing data changes or not.
        /// </summary>
        private bool m_hasPendingChanges;

        /// <summary>
        /// List of FormatIds available for this type
        /// </summary>
        private readonly List<FormatIdSelectorViewModel> m_formatSelectorList;

        /// <summary>
        /// Specific string displayed as name keyboard title when a path is selected long
        /// </summary>
        private string m_pathNameKeyboardTitle;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the Path DisplayNumber changes.
        /// </summary>
        private EventHandler m_displayNumberChanged;

        /// <summary>
        /// Event raised when the Path Format changes.
        /// </summary>
        private EventHandler m_storageFormatChanged;

        /// <summary>
        /// Event raised when the Path FeedType changes.
        /// </summary>
        private EventHandler m_storageFeedTypeChanged;

        /// <summary>
        /// Event raised when the Path Name changes.
        /// </summary>
        private EventHandler m_storageNameChanged;

        /// <summary>
        /// Event raised when the Path HasNoDsp property changes.
        /// </summary>
        private EventHandler m_storageHasNoDspChanged;

        /// <summary>
        /// Event raised when the stored BusControlAsRoutingDestEnabled value changes.
        /// </summary>
        private EventHandler m_storageBusControlAsRoutingDestEnabledChanged;

        /// <summary>
        /// Event raised when the local Path Format changes.
        /// </summary>
        private EventHandler m_localFormatChanged;

        /// <summary>
        /// Event raised when the FormatPath Format changes.
        /// </summary>
        private EventHandler m_formatChanged;

        /// <summary>
        /// Event raised when the Path FeedType changes.
        /// </summary>
        private EventHandler m_feedTypeChanged;

        /// <summary>
        /// Event raised when the Path HasNoDsp property changes.
        /// </summary>
        private EventHandler m_hasNoDspChanged;

        /// <summary>
        /// Event raised when the local Path HasNoDsp property changes.
        /// </summary>
        private EventHandler m_localHasNoDspChanged;
        
        /// <summary>
        /// Event raised when the IsDefaultRouteDestination changes.
        /// </summary>
        private EventHandler m_isBusControlAsRoutingDestEnabledChanged;

        /// <summary>
        /// Event raised when the Path ToEdit changes.
        /// </summary>
        private EventHandler m_toEditChanged;

        /// <summary>
        /// Event raised when any of the main data values change for the Path instance.
        /// </summary>
        private EventHandler m_hasLocalPendingChanges;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for instantiating path instances that are created as clones of other path instances
        /// for the purposes of rendering them in the UI.
        /// </summary>
        /// <param name="backingDataPathInstanceViewModel"></param>
        /// <param name="parentCollectionPathsType"></param>
        public PathInstanceViewModel(PathInstanceViewModel backingDataPathInstanceViewModel,
            PathTypeDetailsViewModel parentCollectionPathsType)
        {
            // This constructor builds the display copy. It takes its values from the backing
            // instance, and then the handlers subscribed below keep it in step with console
            // changes to that instance.
            m_backingData = backingDataPathInstanceViewModel;

            // The backing instance's salt is reused, so the copy and its source give the same
            // ToDebugString prefix.
            m_creationSalt = backingDataPathInstanceViewModel.m_creationSalt;
            m_regular = backingDataPathInstanceViewModel.Regular;
            // A display copy starts neither new nor pending. These flags are only raised by later
            // local edits.
            IsNew = false;
            HasPendingChanges = false;
            PathInstanceType = parentCollectionPathsType;
            PathInstanceType.RestrictedFormatsUpdated += HandleMetadataRefreshForUpdatedFormats;

            if (PathInstanceType.HasFormat)
            {
                // Only features the path type supports are copied and subscribed. The other
                // features get neutral values: a null format, the default feed, an empty name, a
                // null HasNoDsp and false.
                Format = backingDataPathInstanceViewModel.StorageFormat.StoredValue;
                backingDataPathInstanceViewModel.StorageFormatChanged += BackingDataPath_StorageFormatChanged;
            }
            else
            {
                Format = null;
            }

            // This list is created after Format has already been assigned above. During that
            // assignment FormatSelectorList was still null, and the null-conditional in
            // UpdateIsCurrentFormat skipped the selectors. No selector is marked current until a
            // later format change or update.
            m_formatSelectorList = CreateFormatSelectorList();

            if (PathInstanceType.HasFeedPoint)
            {
                FeedType = backingDataPathInstanceViewModel.StorageFeedType.StoredValue;
                backingDataPathInstanceViewModel.StorageFeedTypeChanged += BackingDataPath_StorageFeedTypeChanged;
            }
            else
            {
                FeedType = default(BusFeedPoint);
            }

            if (PathRegularityConfig.HasNameFunction(PathInstanceType.Regularity))
            {
                // SetName is used instead of the Name setter, so loading the backing name does not
                // count as a local pending change.
                SetName(backingDataPathInstanceViewModel.StorageName.StoredValue);
                backingDataPathInstanceViewModel.StorageNameChanged += BackingDataPath_StorageNameChanged;
            }
            else
            {
                SetName(string.Empty);
            }

            if (PathInstanceType.IsDspApplicable)
            {
                // HasNoDsp remains null for types without DSP, and HasNoDspAssigned then reports
                // false.
                HasNoDsp = backingDataPathInstanceViewModel.StorageHasNoDsp.StoredValue;
                backingDataPathInstanceViewModel.StorageHasNoDspChanged += BackingDataPath_StorageHasNoDspChanged;
            }
            else
            {
                HasNoDsp = null;
            }

            if (PathInstanceType.BusControlAsRoutingDestEnabled)
            {
                BusControlAsRoutingDestEnabled = backingDataPathInstanceViewModel.StorageBusControlAsRoutingDestEnabled.StoredValue;
                backingDataPathInstanceViewModel.StorageBusControlAsRoutingDestEnabledChanged += BackingDataPathInstanceViewModel_StorageBusControlAsRoutingDestEnabledChanged;
            }
            else
            {
                BusControlAsRoutingDestEnabled = false;
            }
        }

        /// <summary>
        /// Constructor for instantiating Path instances that were sourced from the hardware.
        /// </summary>
        /// <param name="pathType"></param>
        /// <param name="regular"></param>
        /// <param name="feedback"></param>
        public PathInstanceViewModel(PathTypeDetailsViewModel pathType, int regular, IValueStorageSendStatusFeedback feedback)
        {
            // The random salt only tags the instance in ToDebugString, so instances that print
            // alike can be told apart.
            m_creationSalt = s_rnd.Next().ToString();
            PathInstanceType = pathType;
            PathInstanceType.RestrictedFormatsUpdated += HandleMetadataRefreshForUpdatedFormats;
            m_regular = regular;

            // The shared StringBuilder builds the association id from the regularity text followed
            // by the number. For example, regular 12 gives the regularity text with "12" appended.
            // Every storage of this instance shares that id.
            s_stringBuilder.Clear();
            s_stringBuilder.Append(PathInstanceType.Regularity.ToString()).Append(regular.ToString());
            string associationId = s_stringBuilder.ToString();
            
            if (PathInstanceType.HasFormat)
            {
                // Each supported feature gets its own control, bound by function name to this
                // regularity and regular. Its DisplayChanged handler updates the stored value, and
                // the ValueStorage sends through the same control.
                var formatControl = new EventAssignerControl(name: "PathInstance_FormatControl", regularity: PathInstanceType.Regularity,
                    regular: regular);
                formatControl.DisplayChanged += HandleLocationStateUpdate;
                StorageFormat = new ValueStorage<FormatId>(formatControl, associationId, feedback);
                AssignerLib.Assigner.TheAssigner.AssignByName(formatControl, "Format", PathInstanceType.Regularity, regular);
            }
            else
            {
                StorageFormat = null;
            }

            if (PathInstanceType.HasFeedPoint)
            {
                var feedPointControl = new EventAssignerControl(name: "PathInstance_FeedTypeControl",
                    regularity: PathInstanceType.Regularity, regular: regular);
                // The prepare handler is attached before AssignByName, so the validity flag can be
                // set by the first prepare event.
                feedPointControl.PrepareChanged += FeedPointControl_PrepareChanged;
                feedPointControl.DisplayChanged += HandleLocationStateUpdate;
                StorageFeedType = new ValueStorage<BusFeedPoint>(feedPointControl, associationId, feedback);
                AssignerLib.Assigner.TheAssigner.AssignByName(feedPointControl, "DefaultRouteFeed",
                    PathInstanceType.Regularity, regular);
            }
            else
            {
                StorageFeedType = null;
            }

            if (PathRegularityConfig.HasNameFunction(PathInstanceType.Regularity))
            {
                var nameControl = new EventAssignerControl(name: "PathInstance_NameControl",
                    regularity: PathInstanceType.Regularity, regular: regular);
                // The prepare handler is attached before the control is assigned, for the same
                // reason as the feed control.
                nameControl.PrepareChanged += NameControl_PrepareChanged;
                nameControl.DisplayChanged += HandleLocationStateUpdate;
                StorageName = new ValueStorage<string>(nameControl, associationId, feedback);
                AssignerLib.Assigner.TheAssigner.AssignByName(nameControl, "PathLabel", PathInstanceType.Regularity, regular);

                if (PathRegularityConfig.HasChannelNameOption(PathInstanceType.Regularity))
                {
                    // Any change to a channel name option makes the name control refresh its
                    // display. The name is then derived again under the new option.
                    foreach (ChannelNameOption channelNameOption in ChannelNameOptionHelper.PriorityOrder)
                    {
                        ((FunctionViewerControl)SystemSettingsViewer.TheSettingsViewer.CurrentChannelNameOptions[channelNameOption]).ValueChanged += SystemSettings_ChannelNameOptionsChanged;
                    }
                    // m_nameControl is set only for regularities that have channel name options.
                    // The refresh handler that uses it is subscribed only in that case too.
                    m_nameControl = nameControl;
                }
            }
            else
            {
                StorageName = null;
            }

            if (PathInstanceType.IsDspApplicable)
            {
                var hasNoDspControl = new EventAssignerControl(name: "PathInstance_HasNoDspControl",
                    regularity: PathInstanceType.Regularity, regular: regular);
                // DSP and bus-control states use their own handlers because their values arrive as
                // LED states, not as location values.
                hasNoDspControl.DisplayChanged += HandleHasNoDspStateUpdate;
                StorageHasNoDsp = new ValueStorage<bool>(hasNoDspControl, associationId, feedback);
                AssignerLib.Assigner.TheAssigner.AssignByName(hasNoDspControl, "DSPDeallocated", PathInstanceType.Regularity, regular);
            }
            else
            {
                StorageHasNoDsp = null;
            }

            if (PathInstanceType.BusControlAsRoutingDestEnabled)
            {
                var busControlAsRoutingDestControl = new EventAssignerControl(name: "PathInstance_BusControlAsRoutingDestEnabled",
                    regularity: PathInstanceType.Regularity, regular: regular);
                busControlAsRoutingDestControl.DisplayChanged += HandleBusControlAsRoutingDestStateUpdate;
                StorageBusControlAsRoutingDestEnabled = new ValueStorage<bool>(busControlAsRoutingDestControl, associationId, feedback);
                AssignerLib.Assigner.TheAssigner.AssignByName(busControlAsRoutingDestControl, "PerBusControlEnabled", PathInstanceType.Regularity, regular);
            }
            else
            {
                StorageBusControlAsRoutingDestEnabled = null;
            }
        }

        /// <summary>
        /// Constructor for instantiating copies of pathInstances that are to be added to the undo data group.
        /// </summary>
        /// <param name="pathInstanceToClone"></param>
        public PathInstanceViewModel(PathInstanceViewModel pathInstanceToClone)
        {
            // The undo copy holds only values. It has no storages, no path type and no backing
            // subscriptions, so members that read PathInstanceType or storages cannot be used on
            // it.
            m_format = pathInstanceToClone.Format;
            m_feedType = pathInstanceToClone.FeedType;
            m_name = pathInstanceToClone.Name;
            m_hasNoDsp = pathInstanceToClone.HasNoDsp;

            m_creationSalt = pathInstanceToClone.m_creationSalt;
            m_wasDeleted = pathInstanceToClone.WasDeleted;
            m_busControlAsRoutingDestEnabled = pathInstanceToClone.BusControlAsRoutingDestEnabled;
        }

        #endregion

        #region Static Getters/Setters

        /// <summary>
        /// Default title for new created paths
        /// </summary>
        public static string NewPathDefaultName = "-------";

        /// <summary>
        /// Default title for new created VCAs
        /// </summary>
        public static string NewVcaDefaultName = "Vca -";

        /// <summary>
        /// Shared static version of string builder for use in creating instance association Ids.
        /// </summary>
        private static readonly System.Text.StringBuilder s_stringBuilder = new System.Text.StringBuilder();

        /// <summary>
        /// Shared static version of random provider for salt strings.
        /// </summary>
        private static readonly Random s_rnd = new Random();

        #endregion

        #region Public Getters/Setters

        /// <summary>
        /// <see cref="PathTypeDetailsViewModel"/> of this Path instance.
        /// </summary>
        public PathTypeDetailsViewModel PathInstanceType { get { return m_pathType; } private set { m_pathType = value; } }

        /// <summary>
        /// Reference to the underlying data storage object for the "Format" value for this path instance.
        /// This Will be null for path types that don't support a "Format".
        /// </summary>
        public ValueStorage<FormatId> StorageFormat { get { return m_storageFormat; } private set { m_storageFormat = value; } }

        /// <summary>
        /// Reference to the underlying data storage object for the "DefaultRouteFeed" value for this path instance.
        /// This Will be null for path types that don't support a "DefaultRouteFeed".
        /// </summary>
        public ValueStorage<BusFeedPoint> StorageFeedType { get { return m_storageFeedType; } private set { m_storageFeedType = value; } }

        /// <summary>
        /// Reference to the underlying data storage object for the "Name" value for this path instance.
        /// </summary>
        public ValueStorage<string> StorageName { get { return m_storageName; } private set { m_storageName = value; } }

        /// <summary>
        /// Reference to the underlying data storage object for the "HasNoDsp" value for this path instance.
        /// This Will be null for path types that don't support DSP resources.
        /// </summary>
        public ValueStorage<bool> StorageHasNoDsp { get { return m_storageHasNoDsp; } private set { m_storageHasNoDsp = value; } }

        /// <summary>
        /// Reference to the underlying data storage object for the "BusControlAsRoutingDestEnabled" value for this path instance.
        /// This Will be null for path types that don't support the relevant option.
        /// </summary>
        public ValueStorage<bool> StorageBusControlAsRoutingDestEnabled { get { return m_storageBusControlAsRoutingDestEnabled; } private set { m_storageBusControlAsRoutingDestEnabled = value; } }

        /// <summary>
        /// Used for Path instances only, this is the currently allocated display number.
        /// (It is returned as -1 if the Path Instance does not have a display number.)
        /// </summary>
        public int DisplayNumber
        {
            get { return m_displayNumber; }
            set
            {
                // A change notification is raised only on an actual change.
                if (value != m_displayNumber)
                {
                    m_displayNumber = value;
                    OnPropertyChanged("DisplayNumber");
                }
            }
        }

        /// <summary>
        /// Whether this Path instance has a display number allocated.
        /// </summary>
        public bool IsDisplayable
        {
            // A DisplayNumber of -1 means the path has no display number. ConfigureForFreeing sets
            // this value.
            get { return DisplayNumber != -1; }
        }

        /// <summary>
        /// The Format Id of this path type
        /// </summary>
        public FormatId Format
        {
            get { return m_format; }
            set
            {
                // The static Equals call handles a null on either side. A format of null is
                // allowed for types without a format.
                if (!Equals(m_format, value))
                {
                    m_format = value;

                    // Updates IsCurrentFormat items
                    UpdateIsCurrentFormat(m_format);

                    OnFormatChanged();

                    OnPropertyChanged("Format");
                }
            }
        }

        /// <summary>
        /// Returns true if this Path is allocated a valid format.
        /// </summary>
        public bool IsFormatted
        {
            get
            {
                // Both null and NoFormatId count as unformatted.
                return Format != null && !Format.Equals(FormatId.NoFormatId);
            }

        }

        /// <summary>
        /// Returns whether this settings' HasNoDsp value is true or false.
        /// If HasNoDsp is null, then this method returns false.
        /// </summary>
        public bool HasNoDspAssigned
        {
            get
            {
                // A null value, meaning no state received yet or not applicable, is treated as
                // "has DSP".
                if (HasNoDsp.HasValue)
                    return HasNoDsp.Value;
                return false;
            }
        }

        /// <summary>
        /// The BusFeedPoint enum representing the Default Route Feed configured for this Path instance.
        /// </summary>
        public BusFeedPoint FeedType
        {
            get { return m_feedType; }
            set
            {
                // The FeedTypeChanged event and the property notification fire only on a real
                // change.
                if (m_feedType == value)
                    return;
                m_feedType = value;
                OnFeedTypeChanged();
                OnPropertyChanged("FeedType");
            }
        }

        /// <summary>
        /// This is used for shared assigner state instances, which exist in a collection.
        /// This property indicates which state instance this PathInstance represents.
        /// </summary>
        public int Regular { get { return m_regular; } }

        /// <summary>
        /// Gets/sets the name of this Path instance.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // A name set through this property always marks pending changes, even if the name
                // is unchanged. Updates coming from the console use SetName and are not counted.
                SetName(value);
                OnHasLocalPendingChanges();
            }
        }

        /// <summary>
        /// Whether this Path instance is Active, and to be regarded as having or not having a DSP.
        /// HasNoDsp is null when no HasNoDsp assigner state has been received.
        /// </summary>
        public bool? HasNoDsp
        {
            get { return m_hasNoDsp; }
            set
            {
                // Nullable comparison makes null different from both true and false. Changes from
                // null to false and back therefore raise events.
                if (value != m_hasNoDsp)
                {
                    m_hasNoDsp = value;
                    OnHasNoDspChanged();
                    OnPropertyChanged("HasNoDsp");
                }
            }
        }

        /// <summary>
        /// Raises the HasNoDsp property change again so that the view refreshes the layout
        /// that depends on it (such as the left margin of the name viewer).
        /// </summary>
        public void ReNotifyHasNoDspProperty()
        {
            // This raises the notification without a value change, so bindings re-evaluate.
            OnPropertyChanged("HasNoDsp");
        }

        /// <summary>
        /// Whether this routing dest Path instance is active, and to be regarded as having or not having a BusControl.
        /// </summary>
        public bool BusControlAsRoutingDestEnabled
        {
            get { return m_busControlAsRoutingDestEnabled; }
            set
            {
                if (value == m_busControlAsRoutingDestEnabled)
                    return;

                m_busControlAsRoutingDestEnabled = value;
                // This event is raised only on an actual change, because the early return above
                // filters out equal values. It fires before the property notification.
                m_isBusControlAsRoutingDestEnabledChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged("BusControlAsRoutingDestEnabled");
            }
        }

        /// <summary>
        /// Denotes whether this Path has been selected by the user (as opposed to be in edit mode).
        /// </summary>
        public bool IsPathSelected
        {
            get { return m_isPathSelected; }
            private set
            {
                if (value != m_isPathSelected)
                {
                    m_isPathSelected = value;
                    OnPropertyChanged("IsPathSelected");
                }
            }
        }

        public void SetSelected(bool isSelected)
        {
            IsPathSelected = isSelected;
            // The keyboard title is built only while the path is selected. For example, type name
            // T and regular 4 give "T 4 Name". It is cleared again when the path is deselected.
            PathNameKeyboardTitle = isSelected ? $"{PathInstanceType.TypeName} {Regular} Name" : string.Empty;
        }

        /// <summary>
        /// Whether the instance is newly created by the user.
        /// </summary>
        public bool IsNew
        {
            get { return m_isNew; }
            set
            {
                // This always raises the notification, even when the value is the same.
                m_isNew = value;
                OnPropertyChanged("IsNew");
            }
        }

        /// <summary>
        /// Whether this path instance has been deleted or not.
        /// </summary>
        public bool WasDeleted
        {
            get { return m_wasDeleted; }
            // No change notification is raised here. Bindings on WasDeleted or WasRecycled are not
            // refreshed by this setter.
            set { m_wasDeleted = value; }
        }

        /// <summary>
        /// Whether this path instance has been recycled or not.
        /// </summary>
        public bool WasRecycled
        {
            // A recycled path is a deleted one that has been given a real format again.
            get { return WasDeleted && IsFormatted; }
        }

        /// <summary>
        /// Whether this path instance has is being edited by the user or not.
        /// </summary>
        public bool IsInEdit
        {
            get { return m_isInEdit; }
            set
            {
                if (m_isInEdit == value)
                    return;
                m_isInEdit = value;
                OnToEditChanged();
                OnPropertyChanged("IsInEdit");
            }
        }

        /// <summary>
        /// Whether the UI that uses is is editable.
        /// </summary>
        public bool ParentUiIsEditable
        {
            get { return m_parentUiIsEditable; }
            set
            {
                if (value == m_parentUiIsEditable) return;
                m_parentUiIsEditable = value;
                OnPropertyChanged("ParentUiIsEditable");

                // The null-conditional covers the undo copy, which has no selector list. The new
                // editability is pushed to every selector.
                FormatSelectorList?.ForEach(ApplyEditableState);
            }
        }

        /// <summary>
        /// Whether editing of individual paths is allowed for this view
        /// </summary>
        public bool PathTypeAllowsEditingOfIndividualPaths
        {
            get { return PathInstanceType.IndividualInstanceEditingAllowed; }
        }

        /// <summary>
        /// Whether this path instance has pending backing data changes or not.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return m_hasPendingChanges; }
            set
            {
                if (m_hasPendingChanges == value)
                {
                    return;
                }
                m_hasPendingChanges = value;
                OnPropertyChanged("HasPendingChanges");
            }
        }

        /// <summary>
        /// List of FormatIds available for this type
        /// </summary>
        public List<FormatIdSelectorViewModel> FormatSelectorList
        {
            get { return m_formatSelectorList; }
        }

        /// <summary>
        /// Specific string displayed as name keyboard title when a path is selected long.
        /// </summary>
        public string PathNameKeyboardTitle
        {
            get { return m_pathNameKeyboardTitle; }
            private set
            {
                if (m_pathNameKeyboardTitle != value)
                {
                    m_pathNameKeyboardTitle = value;
                    OnPropertyChanged("PathNameKeyboardTitle");
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes event handlers from the assigner backing data.
        /// </summary>
        public void RemoveHandlers()
        {
            // Only display copies subscribe to a backing instance, so only they have handlers to
            // detach here.
            if (m_backingData != null)
            {
                m_backingData.StorageFormatChanged -= BackingDataPath_StorageFormatChanged;
                m_backingData.StorageFeedTypeChanged -= BackingDataPath_StorageFeedTypeChanged;
                m_backingData.StorageNameChanged -= BackingDataPath_StorageNameChanged;
                m_backingData.StorageHasNoDspChanged -= BackingDataPath_StorageHasNoDspChanged;
                m_backingData.StorageBusControlAsRoutingDestEnabledChanged -= BackingDataPathInstanceViewModel_StorageBusControlAsRoutingDestEnabledChanged;
                PathInstanceType.RestrictedFormatsUpdated -= HandleMetadataRefreshForUpdatedFormats;
            }
        }

        /// <summary>
        /// Handle notification of metadata getting updated.  Inform the FormatIdSelectors of the updated data.
        /// </summary>
        private void HandleMetadataRefreshForUpdatedFormats()
        {
            ApplyAllFormatsUpdate();
        }

        /// <summary>
        /// Update logic per formatIdSelector
        /// </summary>
        private void ApplyAllFormatsUpdate()
        {
            // Nothing is applied until UpdateSelectableFormats has supplied a list at least once.
            if (m_previousSelectableFormats != null)
            {
                int index = 0;
                foreach (var selector in FormatSelectorList)
                {
                    FormatId nextFormatId = FormatId.NoFormatId;

                    // Selectors beyond the supplied list are reset to NoFormatId. For example,
                    // with 3 formats and a page size of 8, selectors 0 to 2 get the formats and
                    // selectors 3 to 7 get NoFormatId.
                    if (index < m_previousSelectableFormats.Length)
                    {
                        nextFormatId = m_previousSelectableFormats[index++];
                    }

                    // Each selector gets its format, whether it matches the current Format, and
                    // whether the path type allows that format for this Regular.
                    selector.Update(nextFormatId, nextFormatId.Equals(Format),
                        PathInstanceType.FormatIsAvailableForTypeRegular(nextFormatId, Regular));
                    // Editability is reapplied after every update, so refreshed selectors follow
                    // ParentUiIsEditable.
                    selector.SetEditable(m_parentUiIsEditable);
                }
            }
        }

        /// <summary>
        /// Interface for updating the view state of all selectable Formats.
        /// Warning: This will throw an error if the server emits more valid formatIds than the application supports.
        /// </summary>
        public void UpdateSelectableFormats(IEnumerable<FormatId> selectableFormatIds)
        {
            if (FormatSelectorList != null)
            {
                var formatIds = selectableFormatIds.ToArray();
                // The number of selectors is fixed at construction to
                // FormatUtilities.PathFormatsPageSize. A larger list cannot be shown and throws.
                // When it throws, the previous cached list is left unchanged.
                if (formatIds.Length <= FormatSelectorList.Count)
                {
                    // The list is cached so that a later RestrictedFormatsUpdated can reapply it
                    // without the caller resending it.
                    m_previousSelectableFormats = formatIds;
                    ApplyAllFormatsUpdate();
                }
                else
                {
                    throw new InvalidOperationException(
                        $"Invalid selectable format page size {formatIds.Length}");
                }
            }
        }

        /// <summary>
        /// Creates the FormatIdSelectors List used to display all possible FormatIds for this type.
        /// </summary>
        /// <returns></returns>
        private List<FormatIdSelectorViewModel> CreateFormatSelectorList()
        {
            List<FormatIdSelectorViewModel> viewModelList =
                new List<FormatIdSelectorViewModel>();

            // This must be constant.  If this throws an exception, the pageSize must be increased
            // in UI to accomodate the amount of formats in the project. (Add more FormatTypes)
            for (int i = 0; i < FormatUtilities.PathFormatsPageSize; i++)
            {
                viewModelList.Add(new FormatIdSelectorViewModel(FormatId.NoFormatId, false, false));
            }
            return viewModelList;
        }

        #region State communication handlers

        /// <summary>
        /// This is subscribed only when m_nameControl has been set.
        /// </summary>
        private void SystemSettings_ChannelNameOptionsChanged(object sender, EventArgs e)
        {
            m_nameControl.RefreshDisplay();
        }

        /// <summary>
        /// Handles a notification that a default route feed prepare event was received.  Update
        /// the PathType "Available feeds".
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FeedPointControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // This flag is recorded before the BusFeedPrepareEventArgs check, so every prepare
            // event updates it, whatever its concrete type. LocationStateUpdater reads it later
            // when a feed value is displayed.
            m_hasGlueLogicForDspRemoval = e.OutputValid == OutputValidity.OutputValid;
            var busFeedEventArgs = e as BusFeedPrepareEventArgs;
            if (busFeedEventArgs == null)
                return;
            // Available feed points are stored on the shared PathTypeDetailsViewModel, so only the
            // first instance to receive a prepare fills them. Later prepares from sibling
            // instances return here and do not add duplicates.
            if (PathInstanceType.AvailableFeedPoints != null && PathInstanceType.AvailableFeedPoints.Count > 0)
                return;

            // Input and Effect1 are never offered as selectable feed points, even when the console
            // lists them.
            var availableFeedPoints = busFeedEventArgs.AvailableFeedPoints.Where(x => x != BusFeedPoint.Input && x != BusFeedPoint.Effect1);
            foreach (BusFeedPoint feedPoint in availableFeedPoints)
            {
                PathInstanceType.AddFeedPoint(feedPoint);
            }
        }

        /// <summary>
        /// Handles a notification that a prepare event for name control was received.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NameControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Both name branches of LocationStateUpdater read this flag. It stays false until the
            // first name prepare event arrives, so any name displayed before then is stored as
            // empty.
            m_nameOutputValid = e.OutputValid == OutputValidity.OutputValid;
        }

        /// <summary>
        /// Handles a notification that a location state event was received.  Update our backing data and send
        /// a notification that the user should see.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLocationStateUpdate(object sender, EventArgs e)
        {
            var alsoUpdateState = new LocationStateUpdater();
            alsoUpdateState.Args = e;
            alsoUpdateState.Owner = this;
            // The update is applied through the base class UpdateUI and not directly inside the
            // control callback.
            UpdateUI(alsoUpdateState.Apply, false);
        }

        /// <summary>
        /// Service method that communicates this PathInstanceViewModel's newly Assigner-Consumed HasNoDsp flags.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleHasNoDspStateUpdate(object sender, EventArgs e)
        {
            var alsoUpdateState = new HasNoDspStateUpdater();
            alsoUpdateState.Args = e;
            alsoUpdateState.Owner = this;
            UpdateUI(alsoUpdateState.Apply, false);
        }

        /// <summary>
        /// Service method that communicates this PathInstanceViewModel's newly Assigner-Consumed BusControlAsRoutingDestEnabled flags.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBusControlAsRoutingDestStateUpdate(object sender, EventArgs e)
        {
            var alsoUpdateState = new BusControlAsRoutingDestStateUpdater();
            alsoUpdateState.Args = e;
            alsoUpdateState.Owner = this;
            UpdateUI(alsoUpdateState.Apply, false);
        }

        #endregion

        #region Update/Edit handlers

        /// <summary>
        /// Requests that the Assigner update the format Id of the underlying path instance to the specified value.
        /// </summary>
        /// <param name="newFormat"></param>
        /// <param name="hasNoDsp"></param>
        public void RequestUpdateFormat(FormatId newFormat, bool hasNoDsp)
        {
            // The console is asked for "has DSP", so the local HasNoDsp flag is inverted here. A
            // call with hasNoDsp false sends true. No request is sent when the stored format
            // already equals newFormat.
            if (!StorageFormat.StoredValue.Equals(newFormat))
                StorageFormat.SendValueToAssigner(new SetFormatValueEventArgs(newFormat, !hasNoDsp));
        }

        /// <summary>
        /// Allows us to send changes to the name up to the radio.
        /// </summary>
        /// <param name="newName"></param>
        /// <param name="forceUpdate"></param>
        public void RequestUpdateName(string newName, bool forceUpdate = false)
        {

            NameEditStatus editStatus = NameEditStatus.HasValue;

            // Temp solution for Vca Naming
            if (newName == NewPathDefaultName || newName == NewVcaDefaultName)
            {
                newName = "";
                editStatus = NameEditStatus.NoValue;
            }

            // forceUpdate sends the name even when it matches the stored value. Without it, an
            // unchanged name produces no traffic.
            if (!StorageName.StoredValue.Equals(newName) || forceUpdate)
                StorageName.SendValueToAssigner(new LongNameSetValueEventArgs(newName, editStatus));
        }

        /// <summary>
        /// Allows us to modify the feedtype on the radio.
        /// </summary>
        /// <param name="newFeedType"></param>
        /// <param name="forceUpdate"></param>
        public void RequestUpdateFeedType(BusFeedPoint newFeedType, bool forceUpdate = false)
        {
            // Like the name request, this sends only on a change unless forceUpdate is set.
            if (!StorageFeedType.StoredValue.Equals(newFeedType) || forceUpdate)
                StorageFeedType.SendValueToAssigner(new BusFeedValueEventArgs(newFeedType));
        }

        /// <summary>
        /// Allows us to send HasNoDsp changes to the radio.
        /// </summary>
        /// <param name="hasNoDsp"></param>
        /// <param name="forceUpdate"></param>
        public void RequestUpdateHasNoDsp(bool hasNoDsp, bool forceUpdate = false)
        {
            // HasNoDsp is sent as a switch state: true maps to On and false to Off.
            if (!StorageHasNoDsp.StoredValue.Equals(hasNoDsp) || forceUpdate)
            {
                var ledStatus = hasNoDsp ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
                StorageHasNoDsp.SendValueToAssigner(ledStatus);
            }
        }

        /// <summary>
        /// Allows us to send BusControlAsRoutingDestEnabled changes to the radio.
        /// </summary>
        /// <param name="newBusControlAsRoutingDestEnabled"></param>
        /// <param name="forceUpdate"></param>
        public void RequestUpdateBusControlAsRoutingDestEnabled(bool newBusControlAsRoutingDestEnabled, bool forceUpdate = false)
        {
            if (!StorageBusControlAsRoutingDestEnabled.StoredValue.Equals(newBusControlAsRoutingDestEnabled) || forceUpdate)
            {
                // This uses the same On/Off mapping as the HasNoDsp request.
                var ledStatus = newBusControlAsRoutingDestEnabled ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
                StorageBusControlAsRoutingDestEnabled.SendValueToAssigner(ledStatus);
            }
        }

        #endregion

        #region Metadata Changes

        /// <summary>
        /// Service method that updates the IsCurrentFormat UI property, which aims at emphasizing the current formatId
        /// </summary>
        /// <param name="newFormatId"></param>
        private void UpdateIsCurrentFormat(FormatId newFormatId)
        {
            var alsoUpdateState = new CurrentFormatUpdater();
            alsoUpdateState.CurrentFormat = newFormatId;
            FormatSelectorList?.ForEach(alsoUpdateState.Apply);
        }

        /// <summary>
        /// Allows us to update our own LocalFormat value from within the viewmodel.
        /// </summary>
        /// <param name="newLocalFormatId"></param>
        public void SetLocalFormat(FormatId newLocalFormatId)
        {
            // The component count is read before Format is replaced, so listeners receive the old
            // count. If Format was null, 0 is reported.
            int previousNumComponents = 0;
            if (Format != null)
            {
                previousNumComponents = Format.NumComponents;
            }
            Format = newLocalFormatId;
            // The LocalFormatChanged event always fires, even when Format was already equal and
            // the setter raised nothing. OnHasLocalPendingChanges then marks the instance as
            // pending.
            OnLocalFormatChanged(previousNumComponents);
            OnHasLocalPendingChanges();
        }

        /// <summary>
        /// Allows us to update our own LocalFeedType value from within the viewmodel.
        /// </summary>
        /// <param name="newLocalFeedType"></param>
        public void SetLocalFeedType(BusFeedPoint newLocalFeedType)
        {
            FeedType = newLocalFeedType;
            OnHasLocalPendingChanges();
        }

        /// <summary>
        /// Allows us to update our own LocalHasNoDsp value from within the viewmodel.
        /// </summary>
        /// <param name="newHasNoDsp"></param>
        public void SetLocalHasNoDsp(bool newHasNoDsp)
        {
            HasNoDsp = newHasNoDsp;
            OnLocalHasNoDspChanged();
            OnHasLocalPendingChanges();
        }

        /// <summary>
        /// Allows us to update our own IsDefaultRouteDestination value from within the viewmodel.
        /// </summary>
        /// <param name="busControlAsRoutingDestEnabled"></param>
        public void SetLocalBusControlAsRoutingDestEnabled(bool busControlAsRoutingDestEnabled = false)
        {
            BusControlAsRoutingDestEnabled = busControlAsRoutingDestEnabled;
            OnHasLocalPendingChanges();
        }

        /// <summary>
        /// Allows us to update our own Name value from within the viewmodel.
        /// </summary>
        /// <param name="name"></param>
        public void SetName(string name)
        {
            if (m_name == name)
                return;
            m_name = name;
            OnPropertyChanged("Name");
        }

        /// <summary>
        /// Call this method to configure this object as a newly provisioned Path instance
        /// instead of a Path instance sourced from the backing data.
        /// </summary>
        /// <param name="newLocalFormatId"></param>
        /// <param name="newLocalFeedType"></param>
        /// <param name="newDisplayNumber"></param>
        /// <param name="hasNoDsp"></param>
        /// <param name="userName"></param>
        /// <param name="newBusControlAsRoutingDestEnabled"></param>
        public void ConfigureForUse(FormatId newLocalFormatId, BusFeedPoint? newLocalFeedType, int newDisplayNumber, bool hasNoDsp = false, string userName = null, bool newBusControlAsRoutingDestEnabled = false)
        {

            // A null format or feed leaves the current value and does not mark it pending.
            if (PathInstanceType.HasFormat && newLocalFormatId != null)
            {
                SetLocalFormat(newLocalFormatId);
            }
            if (PathInstanceType.HasFeedPoint && newLocalFeedType.HasValue)
            {
                SetLocalFeedType(newLocalFeedType.Value);
            }

            // IsNew is true only for path types whose collections can create paths. For other
            // types ConfigureForUse does not mark the instance new.
            IsNew = ConsoleConfigurationUtils.TypeCollectionsCanCreatePaths.Contains(PathInstanceType.TypeName);
            // The name is set after IsNew, and a blank name becomes the placeholder title.
            ConfigureOrResetName(userName);
            DisplayNumber = newDisplayNumber;

            if (PathInstanceType.IsDspApplicable)
            {
                SetLocalHasNoDsp(hasNoDsp);
            }

            // Availability is decided by the regularity configuration here. The constructors check
            // PathInstanceType.BusControlAsRoutingDestEnabled instead.
            if (PathRegularityConfig.HasPerBusControlEnableAsRoutingDest(PathInstanceType.Regularity))
            {
                SetLocalBusControlAsRoutingDestEnabled(newBusControlAsRoutingDestEnabled);
            }
        }

        /// <summary>
        /// Call that method to configure Name for the instance according to the naming rules.
        /// </summary>
        /// <param name="newLocalName"></param>
        public void ConfigureOrResetName(string newLocalName)
        {
            // Name gets initialized to behave according to pathType naming logic
            if (string.IsNullOrWhiteSpace(newLocalName))
            {
                // this is a workaround for vca default name yet unknown.
                newLocalName = PathInstanceType.TypeName == ConsoleConfigurationUtils.PathTypeName.VCA ? NewVcaDefaultName : NewPathDefaultName;
            }

            // The Name setter is used, so this counts as a pending local change.
            Name = newLocalName;
        }

        /// <summary>
        /// Call this method when the provisioned values need to be removed.
        /// </summary>
        public void ConfigureForFreeing()
        {
            if (PathInstanceType.HasFormat)
            {
                // The format is cleared only for types that have one. The display number, edit
                // state and deleted flag are reset for every type.
                SetLocalFormat(FormatId.NoFormatId);
            }
            // -1 makes IsDisplayable false.
            DisplayNumber = -1;
            IsInEdit = false;
            WasDeleted = true;
        }

        public void Edit(bool isChecked)
        {
            IsInEdit = isChecked;
        }

        /// <summary>
        /// Changes the Assigner state of the HasNoDsp
        /// </summary>
        public void ToggleDspAllocation()
        {
            // The local HasNoDsp is inverted and applied as a local change, with the pending
            // events.
            bool?inverted = !HasNoDspAssigned;
            SetLocalHasNoDsp((bool)inverted);
        }

        #endregion

        /// <summary>
        /// Returns a debug description of this object instance from within a pane.
        /// </summary>
        /// <returns></returns>
        public string ToDebugString()
        {
            // The salt prefix separates instances that give the same ToString text.
            return m_creationSalt + "_" + ToString();
        }

        /// <summary>
        /// Output a friendly string of this class.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"'{Name}' {DisplayNumber} Format={Format}";
        }

        #region Event Dispatching

        /// <summary>
        /// Event that is triggered when the DisplayNumber changes.
        /// </summary>
        public event EventHandler DisplayNumberChanged
        {
            add
            {
                // Handlers are added and removed without a lock. If another thread changed the
                // delegate between the read and the CompareExchange, the loop retries with the
                // newer delegate.
                EventHandler newHandler = m_displayNumberChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler) Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_displayNumberChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_displayNumberChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_displayNumberChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="DisplayNumberChanged"/> event.
        /// </summary>
        protected virtual void OnDisplayNumberChanged()
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // concurrently cannot make the invoke fail.
            var handler = m_displayNumberChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing Format value changes.
        /// </summary>
        public event EventHandler StorageFormatChanged
        {
            add
            {
                EventHandler newHandler = m_storageFormatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageFormatChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_storageFormatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageFormatChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="StorageFormatChanged"/> event.
        /// </summary>
        protected virtual void OnStorageFormatChanged()
        {
            var handler = m_storageFormatChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing FeedType value changes.
        /// </summary>
        public event EventHandler StorageFeedTypeChanged
        {
            add
            {
                EventHandler newHandler = m_storageFeedTypeChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageFeedTypeChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_storageFeedTypeChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageFeedTypeChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="StorageFeedTypeChanged"/> event.
        /// </summary>
        protected virtual void OnStorageFeedTypeChanged()
        {
            var handler = m_storageFeedTypeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing Name value changes.
        /// </summary>
        public event EventHandler StorageNameChanged
        {
            add
            {
                EventHandler newHandler = m_storageNameChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageNameChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_storageNameChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageNameChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="StorageNameChanged"/> event.
        /// </summary>
        protected virtual void OnStorageNameChanged()
        {
            var handler = m_storageNameChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing HasNoDsp value changes.
        /// </summary>
        public event EventHandler StorageHasNoDspChanged
        {
            add
            {
                EventHandler newHandler = m_storageHasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageHasNoDspChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_storageHasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageHasNoDspChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="StorageHasNoDspChanged"/> event.
        /// </summary>
        protected virtual void OnStorageHasNoDspChanged()
        {
            var handler = m_storageHasNoDspChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing BusControlAsRoutingDestEnabled value changes.
        /// </summary>
        public event EventHandler StorageBusControlAsRoutingDestEnabledChanged
        {
            add
            {
                EventHandler newHandler = m_storageBusControlAsRoutingDestEnabledChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageBusControlAsRoutingDestEnabledChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_storageBusControlAsRoutingDestEnabledChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_storageBusControlAsRoutingDestEnabledChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Event that is triggered when the underlying data backing local Format value changes.
        /// </summary>
        public event EventHandler LocalFormatChanged
        {
            add
            {
                EventHandler newHandler = m_localFormatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_localFormatChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_localFormatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_localFormatChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="LocalFormatChanged"/> event.
        /// </summary>
        /// <param name="oldNumOfComponents">The number of components from the previous format value</param>
        protected virtual void OnLocalFormatChanged(int oldNumOfComponents)
        {
            var handler = m_localFormatChanged;
            // The old component count goes to listeners in IntValueEventArgs, and this event is
            // raised as an ordinary EventHandler.
            handler?.Invoke(this, new IntValueEventArgs(oldNumOfComponents));
        }

        /// <summary>
        /// Event that is triggered when either underlying data backing Format or local Format value changes.
        /// </summary>
        public event EventHandler FormatChanged
        {
            add
            {
                EventHandler newHandler = m_formatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_formatChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_formatChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_formatChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="FormatChanged"/> event.
        /// </summary>
        protected virtual void OnFormatChanged()
        {
            var handler = m_formatChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when either underlying data backing FeedType value changes.
        /// </summary>
        public event EventHandler FeedTypeChanged
        {
            add
            {
                EventHandler newHandler = m_feedTypeChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_feedTypeChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_feedTypeChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_feedTypeChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="FeedTypeChanged"/> event.
        /// </summary>
        protected virtual void OnFeedTypeChanged()
        {
            var handler = m_feedTypeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when either underlying or local data backing HasNoDsp value changes.
        /// </summary>
        public event EventHandler HasNoDspChanged
        {
            add
            {
                EventHandler newHandler = m_hasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_hasNoDspChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_hasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_hasNoDspChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="HasNoDspChanged"/> event.
        /// </summary>
        protected virtual void OnHasNoDspChanged()
        {
            var handler = m_hasNoDspChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when either the local data backing HasNoDsp value changes.
        /// </summary>
        public event EventHandler LocalHasNoDspChanged
        {
            add
            {
                EventHandler newHandler = m_localHasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_localHasNoDspChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_localHasNoDspChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_localHasNoDspChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="LocalHasNoDspChanged"/> event.
        /// </summary>
        protected virtual void OnLocalHasNoDspChanged()
        {
            var handler = m_localHasNoDspChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event that is triggered when either underlying or local data backing IsDefaultRouteDestination value changes.
        /// </summary>
        public event EventHandler IsBusControlAsRoutingDestEnabledChanged
        {
            add
            {
                EventHandler newHandler = m_isBusControlAsRoutingDestEnabledChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_isBusControlAsRoutingDestEnabledChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_isBusControlAsRoutingDestEnabledChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_isBusControlAsRoutingDestEnabledChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Handles changes to StorageFormat value by updating the Format property and firing FormatChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BackingDataPath_StorageFormatChanged(object sender, EventArgs e)
        {
            // The sender must be the backing PathInstanceViewModel. Any other sender is ignored.
            PathInstanceViewModel backingDataPath = sender as PathInstanceViewModel;
            if (backingDataPath == null)
            {
                return;
            }

            Format = backingDataPath.StorageFormat.StoredValue;
        }

        /// <summary>
        /// Handles changes to StorageFeedType value by updating the FeedType property and firing FeedTypeChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BackingDataPath_StorageFeedTypeChanged(object sender, EventArgs e)
        {
            PathInstanceViewModel backingDataPath = sender as PathInstanceViewModel;
            if (backingDataPath == null)
            {
                return;
            }

            FeedType = backingDataPath.StorageFeedType.StoredValue;
        }

        /// <summary>
        /// Handles changes to StorageName value by updating the Name property.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BackingDataPath_StorageNameChanged(object sender, EventArgs e)
        {
            PathInstanceViewModel backingDataPath = sender as PathInstanceViewModel;
            if (backingDataPath == null)
            {
                return;
            }
            // SetName is used, so console renames do not mark pending local changes.
            SetName(backingDataPath.StorageName.StoredValue);
        }

        /// <summary>
        /// Handles changes to StorageHasNoDsp value by updating the HasNoDsp property and firing HasNoDspChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BackingDataPath_StorageHasNoDspChanged(object sender, EventArgs e)
        {
            PathInstanceViewModel backingDataPath = sender as PathInstanceViewModel;
            if (backingDataPath == null)
            {
                return;
            }

            // DSP state is copied only when the backing type uses DSP.
            if (backingDataPath.PathInstanceType.IsDspApplicable)
            {
                HasNoDsp = backingDataPath.StorageHasNoDsp.StoredValue;
            }
        }

        /// <summary>
        /// Handles changes to StorageBusControlAsRoutingDestEnabled value by updating the BusControlAsRoutingDestEnabled property and firing IsBusControlAsRoutingDestEnabledChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BackingDataPathInstanceViewModel_StorageBusControlAsRoutingDestEnabledChanged(object sender, EventArgs e)
        {
            PathInstanceViewModel backingDataPath = sender as PathInstanceViewModel;
            if (backingDataPath == null)
            {
                return;
            }
            BusControlAsRoutingDestEnabled = backingDataPath.StorageBusControlAsRoutingDestEnabled.StoredValue;
        }

        #endregion

        #region Edit Event

        /// <summary>
        /// Event that is triggered when IsInEdit value changes.
        /// </summary>
        public event EventHandler ToEditChanged
        {
            add
            {
                EventHandler newHandler = m_toEditChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_toEditChanged, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_toEditChanged;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_toEditChanged, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Triggers a <see cref="ToEditChanged"/> event.
        /// </summary>
        protected virtual void OnToEditChanged()
        {
            var handler = m_toEditChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Event that is triggered when underlying or local data backing value changes.
        /// </summary>
        public event EventHandler HasLocalPendingChanges
        {
            add
            {
                EventHandler newHandler = m_hasLocalPendingChanges;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler combinedHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_hasLocalPendingChanges, combinedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
            remove
            {
                EventHandler newHandler = m_hasLocalPendingChanges;
                EventHandler initialHandler;
                do
                {
                    initialHandler = newHandler;
                    EventHandler removedHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    newHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_hasLocalPendingChanges, removedHandler, initialHandler);
                }
                while (newHandler != initialHandler);
            }
        }

        /// <summary>
        /// Marks pending changes and triggers the HasLocalPendingChanges event.
        /// </summary>
        protected virtual void OnHasLocalPendingChanges()
        {
            // The pending flag is set before the event, so handlers already see HasPendingChanges
            // true. This method never clears the flag.
            HasPendingChanges = true;
            var handler = m_hasLocalPendingChanges;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Service method that Enables/Disables FormatIdSelectorViewModels
        /// </summary>
        /// <param name="viewModel"></param>
        private void ApplyEditableState(FormatIdSelectorViewModel viewModel)
        {
            viewModel.SetEditable(m_parentUiIsEditable);
        }
        #region Service Items.

        /// <summary>
        /// Applies a newly Assigner-Consumed Format, FeedPoint or Name state to this PathInstanceViewModel.
        /// </summary>
        private sealed class LocationStateUpdater
        {
            public System.EventArgs Args;
            public PathInstanceViewModel Owner;

            internal void Apply()
            {
                // Only one branch applies per event, chosen by argument type. Unrecognised types
                // change nothing. Each branch updates the storage first and then raises its
                // Storage...Changed event, so display copies read the new value.
                if (Args is FormatIdValueEventArgs)
                {
                    Owner.StorageFormat.StoredValue = ((FormatIdValueEventArgs)Args).FormatIdValue;
                    Owner.OnStorageFormatChanged();
                }
                else if (Args is BusFeedValueEventArgs)
                {
                    // The feed value from the console is kept only when the last feed-point
                    // prepare event reported valid output. Otherwise the stored feed falls back to
                    // BusFeedPoint.Input, so the view shows Input instead of a reported feed it
                    // cannot yet rely on. This depends on FeedPointControl_PrepareChanged having
                    // set m_hasGlueLogicForDspRemoval before the display event arrives.
                    Owner.StorageFeedType.StoredValue = Owner.m_hasGlueLogicForDspRemoval
                                       ? ((BusFeedValueEventArgs)Args).BusFeedValue
                                       : BusFeedPoint.Input;
                    Owner.OnStorageFeedTypeChanged();
                }
                else if (Args is ChannelNameOptionDisplayValueEventArgs)
                {
                    // The name is derived from the channel-name-option priority stack and not
                    // taken straight from the event.
                    string name = ChannelNameOptionPriorityStack
                        .GetChannelNameOptionDerivedString(
                        (ChannelNameOptionDisplayValueEventArgs)Args);
                    // An empty string is stored unless the last name prepare event reported valid
                    // output. In that case the derived channel-name-option string is discarded.
                    Owner.StorageName.StoredValue = Owner.m_nameOutputValid ? name : String.Empty;
                    Owner.OnStorageNameChanged();
                }
                else if (Args is NameDisplayValueEventArgs)
                {
                    // This follows the same rule as the channel-name branch: the long name is kept
                    // only while m_nameOutputValid is true, and an empty string is stored
                    // otherwise.
                    Owner.StorageName.StoredValue = Owner.m_nameOutputValid
                                       ? ((NameDisplayValueEventArgs)Args).LongName
                                       : string.Empty;
                    Owner.OnStorageNameChanged();
                }
            }
        }

        /// <summary>
        /// Applies a newly Assigner-Consumed HasNoDsp state to this PathInstanceViewModel.
        /// </summary>
        private sealed class HasNoDspStateUpdater
        {
            public System.EventArgs Args;
            public PathInstanceViewModel Owner;

            internal void Apply()
            {
                if (Args is LedValueEventArgs)
                {
                    // An LED reported On is stored as true, meaning the path has no DSP allocated.
                    // Any other LED status is stored as false. Argument types other than
                    // LedValueEventArgs are ignored.
                    Owner.StorageHasNoDsp.StoredValue = ((LedValueEventArgs)Args).LedStatus == LedStatus.On;
                    Owner.OnStorageHasNoDspChanged();
                }
            }
        }

        /// <summary>
        /// Applies a newly Assigner-Consumed BusControlAsRoutingDestEnabled state to this PathInstanceViewModel.
        /// </summary>
        private sealed class BusControlAsRoutingDestStateUpdater
        {
            public System.EventArgs Args;
            public PathInstanceViewModel Owner;

            internal void Apply()
            {
                if (Args is LedValueEventArgs)
                {
                    // This uses the same LED mapping, with On meaning enabled.
                    Owner.StorageBusControlAsRoutingDestEnabled.StoredValue =
                        ((LedValueEventArgs)Args).LedStatus == LedStatus.On;
                    // There is no On... helper for this event, so the field is invoked directly
                    // through the owner. A null check guards the call for when no clone is
                    // subscribed.
                    Owner.m_storageBusControlAsRoutingDestEnabledChanged?.Invoke(Owner, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Updates the IsCurrentFormat property of FormatIdSelectorViewModels against the current format.
        /// </summary>
        private sealed class CurrentFormatUpdater
        {
            public FormatId CurrentFormat;

            internal void Apply(FormatIdSelectorViewModel viewModel)
            {
                // Exactly the selector whose Id equals the current format is marked. With a null
                // current format, nothing is marked unless Id.Equals(null) is true.
                viewModel.IsCurrentFormat = viewModel.Id.Equals(CurrentFormat);
            }
        }

        #endregion

    }
}
