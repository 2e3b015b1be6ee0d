/*
 * Assigns function groups to one tile's sixteen strip control groups and four bay control groups,
 * following a locked layer, a query window, a selected path or FX slot, and matrix crosspoints.
 * The event handlers wired up in the constructor update private fields. Each relevant change calls
 * OnSomeStateChanged, which copies those fields into the shared AssignmentState under a lock and
 * signals an AutoResetEvent. A background thread started by the constructor waits on that event
 * and takes its own copy of the snapshot under the same lock. It then picks function group ids for
 * the bay and each strip, assigns them through GroupManager, drives indicator LEDs and connects or
 * disconnects control groups. Subclasses supply the tile details through the protected constructor
 * and can react to FX and insert visibility through OnFxDetailsVisibilityChanged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Base class for flip and follow group assigners.
    /// </summary>
    public class FlipAndFollowGroupAssigner
    {
        /// <summary>
        /// Function group names for strip assignments; the assignment thread combines each with a
        /// layer element's regularity and regular to build a FunctionGroupId.
        /// </summary>
        private const string StripPathFunctions = "StripFPFunctions.Path";
        private const string StripPathFaderFunctions = "StripFPFunctions.Path-Fader";
        private const string StripQueryEncoderFunctions = "StripFPFunctions.QueryEncoder";
        private const string StripQueryFaderFunctions = "StripFPFunctions.QueryFader";

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("FlipAndFollowGroupAssigner", SourceLevels.Information);

        /// <summary>
        /// Placeholder groups assigned when a strip or the bay has nothing to follow; the thread
        /// passes these instead of null, which AssignControlGroupFnGroup rejects without assigning
        /// anything.
        /// </summary>
        private static readonly FunctionGroupId BlankRightFunctions = new FunctionGroupId("StripFPBlankFunctions", AssignerRegularity.BayDisplayGroup, 0, 0);
        private static readonly FunctionGroupId BlankLeftFunctions = new FunctionGroupId("BayFPBlankFunctions", AssignerRegularity.BayDisplayGroup, 0, 0);

        /// <summary>
        /// Every constructed instance is appended here by the constructor, and nothing in this
        /// class removes one.
        /// </summary>
        private static readonly List<FlipAndFollowGroupAssigner> _allInstances = new List<FlipAndFollowGroupAssigner>();

        /// <summary>
        /// Tile this assigner serves; it is printed in hex in traces and compared with the swapped
        /// id of a queried tile to decide whether a query affects these strips.
        /// </summary>
        protected readonly int m_tileId;
        /// <summary>
        /// Strip regular of the first of the sixteen strips; strip i uses StripOffset + i, so an
        /// offset of 16 covers strip regulars 16 to 31.
        /// </summary>
        private readonly int StripOffset;
        /// <summary>
        /// One entry per strip, filled in the constructor; each strip has a switches, an encoder, a
        /// fader and a path label group, and the index matches the strip's position on the tile.
        /// </summary>
        private readonly ControlGroup[] RightGroup_SwitchesControlGroup = new ControlGroup[16];
        private readonly ControlGroup[] RightGroup_EncoderControlGroup = new ControlGroup[16];
        private readonly ControlGroup[] RightGroup_FaderControlGroup = new ControlGroup[16];
        private readonly ControlGroup[] RightGroup_PathLabelControlGroup = new ControlGroup[16];
        /// <summary>
        /// Bay-side groups for the same four control kinds, looked up once by bay regular and
        /// connected only while follow detail is shown on the bay.
        /// </summary>
        private readonly ControlGroup LeftGroup_SwitchesControlGroup;
        private readonly ControlGroup LeftGroup_EncoderControlGroup;
        private readonly ControlGroup LeftGroup_FaderControlGroup;
        private readonly ControlGroup LeftGroup_PathLabelControlGroup;
        /// <summary>
        /// True when follow channel mode reports its LED off; together with any open details view
        /// it makes FollowDetailActive true.
        /// </summary>
        private bool m_isPathLocked = false;

        /// <summary>
        /// Number of matrices that can be followed, fixed when the type is initialised; it sizes
        /// the matrix arrays and limits valid matrix numbers to 1..count.
        /// </summary>
        private static readonly int LayerThatFollowsPathCount = InitialiseLayerThatFollowsPathCount();
        private static int InitialiseLayerThatFollowsPathCount()
        {
            // Counts regulars inclusively, so if Matrix regulars ran from 1 to 4 the result would
            // be 4. Without matrices the count is 0, the matrix arrays are empty and every
            // incoming matrix number is rejected.
            if (Options.Options.HasMatrices)
                return AssignerRegularityHelper.Max(AssignerRegularity.Matrix) - AssignerRegularityHelper.Min(AssignerRegularity.Matrix) + 1;
            else
                return 0;
        }

        /// <summary>
        /// Indexed by matrix number minus one; an entry stays null when LayerManager has no
        /// MatrixLayer under that name.
        /// </summary>
        private readonly MatrixLayer[] m_matrixLayers = new MatrixLayer[LayerThatFollowsPathCount];
        /// <summary>
        /// Last selected crosspoint input per matrix, also indexed by matrix number minus one; 0
        /// means no source, which makes the thread assign blank functions in matrix mode.
        /// </summary>
        private readonly int[] m_matrixLayerFollowSources = new int[LayerThatFollowsPathCount];
        /// <summary>
        /// Guards readOnlyState. Handlers write the snapshot inside OnSomeStateChanged, and the
        /// assignment thread copies it out.
        /// </summary>
        private readonly object m_eventHandlingLockObject = new object();
        /// <summary>
        /// Auto-reset and initially unsignalled, so the thread idles until the first change.
        /// Several Set calls before the thread wakes collapse into one pass over the latest
        /// snapshot.
        /// </summary>
        private readonly AutoResetEvent m_updateAssignmentsEvent = new AutoResetEvent(false);
        /// <summary>
        /// Per-strip LED outputs, one per strip regular: whether faders show query fader functions,
        /// whether the followed element is locked, and the flip-to-fader state.
        /// </summary>
        private readonly ReadonlyLedAssignerFunction[] RightGroup_ShowFadersFunc = new ReadonlyLedAssignerFunction[16];
        private readonly ReadonlyLedAssignerFunction[] RightGroup_IsPathLocked = new ReadonlyLedAssignerFunction[16];
        private readonly ReadonlyLedAssignerFunction[] RightGroup_FlipToFaderFunc = new ReadonlyLedAssignerFunction[16];
        /// <summary>
        /// Bay LED that the thread turns on whenever follow detail is active, whether the bay shows
        /// detail functions or the strips show matrix functions.
        /// </summary>
        private readonly ReadonlyLedAssignerFunction LeftGroup_ShowFadersFunc;

        /// <summary>
        /// Event controls created in the constructor; the screen query, talkback and matrix ones
        /// stay null when their option is off.
        /// </summary>
        protected EventAssignerControl m_selectedFxSlotCtrl;
        protected EventAssignerControl m_followChannelModeControl;
        protected EventAssignerControl m_channelViewActiveControl;
        protected EventAssignerControl m_screenQueryViewActiveControl;
        protected EventAssignerControl m_talkbackGroupsViewActiveControl;
        protected EventAssignerControl m_fxRackVisibleControl;
        protected EventAssignerControl m_matrixVisibleControl;
        protected EventAssignerControl m_detailsInsertPageSelectedControl;
        protected EventAssignerControl m_channelPopupVisibleControl;
        protected EventAssignerControl m_selectedPathControl;
        protected EventAssignerControl m_matrixBankToScreenControl;
        /// <summary>
        /// Keyed by matrix regular over the Matrix regularity range; filled only when matrices are
        /// enabled.
        /// </summary>
        protected Dictionary<int, EventAssignerControl> m_matrixSelectedCrosspointControl = new Dictionary<int, EventAssignerControl>();
        /// <summary>
        /// Whether each matrix's crosspoint control currently has valid output, keyed the same way;
        /// a missing key counts as invalid in OnSelectedMatrixCrosspointChanged.
        /// </summary>
        protected Dictionary<int, bool> m_matrixSelectedCrosspointControlOuputValid = new Dictionary<int, bool>();

        /// <summary>
        /// Each flag records whether the matching control's last PrepareChanged reported
        /// OutputValidity.Enabled; DisplayChanged values for that control are ignored while the
        /// flag is false.
        /// </summary>
        private bool m_selectedFxSlotOutputValid;
        private bool m_followChannelModeOutputValid;
        private bool m_chanViewActiveOutputValid;
        private bool m_screenQueryViewActiveOutputValid;
        private bool m_talkbackGroupsViewActiveOutputValid;
        private bool m_fxRackVisibleOutputValid;
        private bool m_matrixVisibleOutputValid;
        private bool m_detailsInsertSelectedOutputValid;
        private bool m_channelPopupVisibleOutputValid;
        private bool m_selectedPathOutputValid;
        private bool m_matrixBankToScreenOutputValid;

        /// <summary>
        /// Handler-side state. OnSomeStateChanged publishes it to the assignment thread; the thread
        /// also reads the query tile id and show mode fields directly.
        /// </summary>
        private bool m_flipToFader;
        private ShowMode m_currentQueryModeShowMode;
        /// <summary>
        /// Tile id from the last query window open, set back to null on close; while it has a value
        /// the thread uses it instead of m_queryActive.
        /// </summary>
        private int? m_currentQueryTileId;
        /// <summary>
        /// Set when a query window opens and cleared only when a swap completes, not when the query
        /// window closes.
        /// </summary>
        private bool m_queryActive;
        private bool m_fxDetailsVisible = false;
        private bool m_fxMixerVisible;
        private bool m_chanViewActive;
        private bool m_queryViewActive;
        private bool m_talkbackDetailsVisible = false;
        /// <summary>
        /// Set from the details insert page control; the matrix visible control sets
        /// m_matrixDetailsEnabled instead.
        /// </summary>
        private bool m_matrixDetailsVisible = false;
        private bool m_matrixDetailsEnabled;
        private bool m_channelPopupVisible;
        /// <summary>
        /// Matrix number shown on screen from the last bank-to-screen event; it is 0 after a reset,
        /// and OnSomeStateChanged treats that as no matrix layer.
        /// </summary>
        private int m_currentMatrixIndex;
        private int m_matrixStartLayerIndex;
        /// <summary>
        /// Layer the strips follow. It is wrapped in a SpillingLayer when spillable and replaced
        /// only when the banked layer name changes.
        /// </summary>
        private IAssignerLayer m_pathLockedLayer;
        private string m_currentPathLockedLayerName = null;
        /// <summary>
        /// Layer position of the first strip; it stays -1 until a bank is assigned to the tile.
        /// </summary>
        private int m_pathLockedLayerIndex= -1;

        /// <summary>
        /// Created only for spillable assigners; otherwise it stays null and the layer-change code
        /// skips it.
        /// </summary>
        private readonly GraphicsAssigner.TileSpillHandler _spillingLedsHandler;

        /// <summary>
        /// Snapshot written by OnSomeStateChanged under m_eventHandlingLockObject; the thread
        /// copies it field by field into its own instance.
        /// </summary>
        private AssignmentState readOnlyState;

        private readonly bool m_spillable;
        /// <summary>
        /// Clones of the last selected FX slot and path values; each becomes null after its control
        /// loses valid output.
        /// </summary>
        private RegularityRegularValueEventArgs m_selectedFxSlot;
        private RegularityRegularValueEventArgs m_selectedPath;

        /// <summary>
        /// Controls through which the thread sends On while a query is active: the pan page for
        /// talkback show mode, the gain page otherwise.
        /// </summary>
        private readonly AutoEventAssignerControl m_panPageCtrl;
        private readonly AutoEventAssignerControl m_gainPageCtrl;
        

        #region Properties

        /// <summary>
        /// All the Strip FP control groups.
        /// </summary>
        private IEnumerable<ControlGroup> AllRightPanelControlGroups => 
            RightGroup_SwitchesControlGroup.Concat(RightGroup_EncoderControlGroup).Concat(RightGroup_FaderControlGroup).Concat(RightGroup_PathLabelControlGroup);

        /// <summary>
        /// All the Bay FP control groups.
        /// </summary>
        private IEnumerable<ControlGroup> AllLeftPanelControlGroups
        {
            get
            {
                // Yields the four bay groups lazily in a fixed order;
                // UpdateControlGroupConnections disconnects all of them when the bay is not
                // showing follow detail.
                yield return LeftGroup_SwitchesControlGroup;
                yield return LeftGroup_EncoderControlGroup;
                yield return LeftGroup_FaderControlGroup;
                yield return LeftGroup_PathLabelControlGroup;
            }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Base constructor to assign events
        /// </summary>
        /// <param name="tileId">TileId panel being assigned to</param>
        /// <param name="stripOffset">Regular of the first strip of the panel</param>
        /// <param name="bayRegular">Bay regular of the panel</param>
        /// <param name="queryInterface">Interface into the query window</param>
        /// <param name="spillable">Whether the path locked layer spills</param>
        protected FlipAndFollowGroupAssigner(int tileId, int stripOffset, int bayRegular,
            IHandlesQueryEvents queryInterface, bool spillable = false)
        {
            // The constructor resolves control groups, creates event controls, starts the
            // assignment thread and then subscribes the remaining handlers. The thread waits on
            // the event, so it does nothing until a handler signals a change.
            m_tileId = tileId;
            StripOffset = stripOffset;
            m_spillable = spillable;
            m_isPathLocked = false;

            // Bay groups are looked up by the bay regular, one for each control kind.
            LeftGroup_SwitchesControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                "BayFPControls.Switches", AssignerRegularity.BayGroup, bayRegular));
            LeftGroup_EncoderControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                "BayFPControls.Encoder", AssignerRegularity.BayGroup, bayRegular));
            LeftGroup_FaderControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                "BayFPControls.Fader", AssignerRegularity.BayGroup, bayRegular));
            LeftGroup_PathLabelControlGroup = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                "BayFPControls.PathLabel", AssignerRegularity.BayGroup, bayRegular));

            // Resolves the four strip groups and three LED functions for each of the sixteen
            // strips, using strip regulars StripOffset through StripOffset + 15.
            for (var i = 0; i < 16; ++i)
            {
                int rightStripNum = StripOffset + i;
                RightGroup_SwitchesControlGroup[i] = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                    "StripFPControls.Switches", AssignerRegularity.StripGroup, rightStripNum));
                RightGroup_EncoderControlGroup[i] = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                    "StripFPControls.Encoder", AssignerRegularity.StripGroup, rightStripNum));
                RightGroup_FaderControlGroup[i] = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                    "StripFPControls.Fader", AssignerRegularity.StripGroup, rightStripNum));
                RightGroup_PathLabelControlGroup[i] = GroupManager.Instance.FindControlGroup(new ControlGroupId(
                    "StripFPControls.PathLabel", AssignerRegularity.StripGroup, rightStripNum));

                // Make sure the control groups exist.
                // Non existance should be a panel configuration issue.
                PriroraAssert.Assert(RightGroup_SwitchesControlGroup[i] != null);
                PriroraAssert.Assert(RightGroup_EncoderControlGroup[i] != null);
                PriroraAssert.Assert(RightGroup_FaderControlGroup[i] != null);
                PriroraAssert.Assert(RightGroup_PathLabelControlGroup[i] != null);

                // LED functions are registered per strip regular so the thread can light each
                // strip independently.
                RightGroup_ShowFadersFunc[i] = new ReadonlyLedAssignerFunction(
                    "FlipAndFollowGroupAssigner.QueryShowFadersFunc", AssignerRegularity.StripGroup, rightStripNum);
                RightGroup_IsPathLocked[i] = new ReadonlyLedAssignerFunction(
                    "FlipAndFollowGroupAssigner.IsPathLockedFunc", AssignerRegularity.StripGroup, rightStripNum);
                RightGroup_FlipToFaderFunc[i] = new ReadonlyLedAssignerFunction(
                    "FlipAndFollowGroupAssigner.FlipToFader", AssignerRegularity.StripGroup, rightStripNum);
            }
            
            // Flip-to-fader state arrives as an LED value from the FlipToFaderState function for
            // this bay; OnFlipToFaderPress turns it into m_flipToFader.
            var flipToFaderPressedControl = new EventAssignerControl($"Tile.Bay.FlipAndFollow.FlipToFader", AssignerRegularity.BayGroup, bayRegular);
            flipToFaderPressedControl.DisplayChanged += this.OnFlipToFaderPress;
            AssignerLib.Assigner.TheAssigner.AssignByName(flipToFaderPressedControl, "FlipToFaderState.FlipToFaderFunc", AssignerRegularity.BayGroup, bayRegular, 0);
            

            LeftGroup_ShowFadersFunc = new ReadonlyLedAssignerFunction(
                "TileShowFollowDetailFn", AssignerRegularity.BayGroup, bayRegular);
            // Both page controls are assigned globally at regular 0, and the assignment thread
            // drives them with Send.
            m_panPageCtrl = new AutoEventAssignerControl("QueryPanPage", AssignerRegularity.BayGroup_ScreenHighlight);
            AssignerLib.Assigner.TheAssigner.AssignByName(m_panPageCtrl, "PanPage.QueryPanLeftRightFunction()", AssignerRegularity.Global, 0, 0);

            m_gainPageCtrl = new AutoEventAssignerControl("QueryGainPage", AssignerRegularity.BayGroup_ScreenHighlight);
            AssignerLib.Assigner.TheAssigner.AssignByName(m_gainPageCtrl, "GainPage.QueryPanLeftRightFunction()", AssignerRegularity.Global, 0, 0);

            _allInstances.Add(this);

            // One background thread per instance; as a background thread it does not keep the
            // process alive.
            var updateAssignmentsThread = new Thread(RunUpdateAssignments)
            {
                IsBackground = true,
                Name = string.Format("FlipAndFollowGroupAssigner {0} Update Assignments Thread", tileId)
            };
            ThreadManager.Add();
            updateAssignmentsThread.Start();

            if (m_spillable)
                _spillingLedsHandler = new GraphicsAssigner.TileSpillHandler(tileId);

            // Bank-to-tile events carry the layer name and start index that the strips follow;
            // OnBankToTileChanged consumes them.
            EventAssignerControl bankToScreen = new AutoEventAssignerControl("AssignBankToTileCtl", AssignerRegularity.BayGroup_ScreenHighlight);
            bankToScreen.DisplayChanged += OnBankToTileChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(bankToScreen, "AssignBankToTile", AssignerRegularity.BayGroup, bayRegular, 0);

            // The event controls below use this tile-specific prefix, so tile 5 gives
            // FlipAndFollowGroupAssigner.5.SelectedFXSlot. Each pairs a PrepareChanged handler for
            // output validity with a DisplayChanged handler for the value.
            var functionGroupNamePrefix = "FlipAndFollowGroupAssigner." + tileId;

            m_selectedFxSlotCtrl = new AutoEventAssignerControl(functionGroupNamePrefix + ".SelectedFXSlot", AssignerRegularity.BayGroup_ScreenHighlight);
            m_selectedFxSlotCtrl.PrepareChanged += this.OnSelectedFxSlotPrepareChanged;
            m_selectedFxSlotCtrl.DisplayChanged += this.OnSelectedFxSlotChanged;

            m_followChannelModeControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".ModeState", AssignerRegularity.BayGroup_ScreenHighlight);
            m_followChannelModeControl.PrepareChanged += this.OnFollowChannelModePrepareChanged;
            m_followChannelModeControl.DisplayChanged += this.OnFollowChannelModeChanged;

            m_channelViewActiveControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".ChanViewActive", AssignerRegularity.BayGroup_ScreenHighlight);
            m_channelViewActiveControl.PrepareChanged += this.OnChanViewActivePrepareChanged;
            m_channelViewActiveControl.DisplayChanged += this.OnChanViewActiveChanged;

            // Created only with the screen query option; without it m_queryViewActive never
            // becomes true.
            if (Options.Options.HasScreenQuery)
            {
                m_screenQueryViewActiveControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".ScreenQueryViewActive", AssignerRegularity.BayGroup_ScreenHighlight);
                m_screenQueryViewActiveControl.PrepareChanged += this.OnScreenQueryViewActivePrepareChanged;
                m_screenQueryViewActiveControl.DisplayChanged += this.OnScreenQueryViewActiveChanged;
            }
            // Created only with the talkback groups option; without it m_talkbackDetailsVisible
            // stays false.
            if (Options.Options.HasTalkbackGroups)
            {
                m_talkbackGroupsViewActiveControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".TalkbackGroupsViewActive", AssignerRegularity.BayGroup_ScreenHighlight);
                m_talkbackGroupsViewActiveControl.PrepareChanged += this.OnTalkbackGroupsViewActivePrepareChanged;
                m_talkbackGroupsViewActiveControl.DisplayChanged += this.OnTalkbackGroupsViewActiveChanged;
            }

            m_fxRackVisibleControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".FXRackVisible", AssignerRegularity.BayGroup_ScreenHighlight);
            m_fxRackVisibleControl.PrepareChanged += this.OnFxRackVisiblePrepareChanged;
            m_fxRackVisibleControl.DisplayChanged += this.OnFxRackVisibleChanged;

            // Created only with matrices enabled; without them m_matrixDetailsEnabled stays false,
            // so the thread never takes the matrix branch.
            if (Options.Options.HasMatrices)
            {
                m_matrixVisibleControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".MatrixVisible", AssignerRegularity.BayGroup_ScreenHighlight);
                m_matrixVisibleControl.PrepareChanged += this.OnMatrixVisiblePrepareChanged;
                m_matrixVisibleControl.DisplayChanged += this.OnMatrixVisibleChanged;
            }

            m_detailsInsertPageSelectedControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".DetailsInsertSelected", AssignerRegularity.BayGroup_ScreenHighlight);
            m_detailsInsertPageSelectedControl.PrepareChanged += this.OnDetailsInsertSelectedPrepareChanged;
            m_detailsInsertPageSelectedControl.DisplayChanged += this.OnDetailsInsertSelectedChanged;

            m_channelPopupVisibleControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".ChannelPopupVisible", AssignerRegularity.BayGroup_ScreenHighlight);
            m_channelPopupVisibleControl.PrepareChanged += this.OnChannelPopupVisiblePrepareChanged;
            m_channelPopupVisibleControl.DisplayChanged += this.OnChannelPopupVisibleChanged;

            m_selectedPathControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".SelectedPath", AssignerRegularity.BayGroup_ScreenHighlight);
            m_selectedPathControl.PrepareChanged += this.OnSelectedPathPrepareChanged;
            m_selectedPathControl.DisplayChanged += this.OnSelectedPathChanged;

            // Resolves layers named Matrix1, Matrix2 and so on. A missing layer, or one that is
            // not a MatrixLayer, is logged and left null, and the thread then assigns blank matrix
            // functions.
            for (int i = 0; i < LayerThatFollowsPathCount; i++)
            {
                int matrix = i + 1;
                m_matrixLayers[i] = LayerManager.Instance.GetLayer("Matrix" + matrix) as MatrixLayer;
                if (m_matrixLayers[i] == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"Matrix layer {matrix} not found.");
                }
            }

            if (Options.Options.HasMatrices)
            {
                m_matrixBankToScreenControl = new AutoEventAssignerControl(functionGroupNamePrefix + ".MatrixBankToScreenListener", AssignerRegularity.BayGroup_ScreenHighlight);
                m_matrixBankToScreenControl.PrepareChanged += this.OnMatrixBankToScreenPrepareChanged;
                m_matrixBankToScreenControl.DisplayChanged += this.OnMatrixBankToScreenChanged;

                // One crosspoint listener per matrix regular, all sharing one name; the handlers
                // tell them apart by the sender's Regular.
                for (var i = AssignerRegularityHelper.Min(AssignerRegularity.Matrix); i <= AssignerRegularityHelper.Max(AssignerRegularity.Matrix); i++)
                {
                    var matrixCrosspoint = new EventAssignerControl(functionGroupNamePrefix + ".SelectedMatrixCrosspointListener", AssignerRegularity.Matrix, i);
                    matrixCrosspoint.PrepareChanged += this.OnSelectedMatrixCrosspointPrepareChanged;
                    matrixCrosspoint.DisplayChanged += this.OnSelectedMatrixCrosspointChanged;
                    m_matrixSelectedCrosspointControl[i] = matrixCrosspoint;
                }
            }

            // Tracks the query's global show mode, which picks the strip functions while a query
            // is active.
            EventAssignerControl currentShowModeCtrl = new AutoEventAssignerControl(functionGroupNamePrefix + ".Query.ShowMode", AssignerRegularity.BayGroup_ScreenHighlight);
            currentShowModeCtrl.DisplayChanged += this.OnCurrentShowModeChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(currentShowModeCtrl, "QueryManager.Query.CurrentShowMode", AssignerRegularity.Global, 0, 0);

            // Query open and close and swap completion set m_queryActive and m_currentQueryTileId,
            // which decide the thread's query handling.
            queryInterface.OnQueryEvent += OnQueryWindowOpened;
            queryInterface.OnUnQueryEvent += OnQueryWindowClosed;
            SwapManager.Instance.OnSwapEvent += OnSwapCompleted;
        }
        #endregion  Constructor

        #region UpdateAssignment

        /// <summary>
        /// Finds the function group and assigns it to the control group.
        /// </summary>
        /// <param name="controlGroup"></param>
        /// <param name="functionGroupId"></param>
        private void AssignControlGroupFnGroup(ControlGroup controlGroup, FunctionGroupId functionGroupId)
        {
            // A null id is rejected and the group keeps its assignment; callers pass
            // BlankLeftFunctions or BlankRightFunctions when there is nothing to show.
            if (functionGroupId == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "null functionGroupId is not valid - assign \"No Functions\" if necessary.");
                return;
            }

            // If GroupManager cannot find the group, the error is traced with the tile id in hex
            // and the control group keeps its previous assignment.
            var functionGroup = GroupManager.Instance.FindFunctionGroup(functionGroupId);
            if (functionGroup == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "0x{0:x4} Failed to find FunctionGroup {1} {2} {3} to assign to {4} {5}",
                    m_tileId, functionGroupId.Name, functionGroupId.Regularity, functionGroupId.Regular,
                    controlGroup.Id.Name, controlGroup.Id.Regular);
                return;
            }
            GroupManager.Instance.Assign(controlGroup, functionGroup);
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "0x{0:x4} Assigned {1} {2} {3} to {4} {5}",
                m_tileId, functionGroup.Id.Name, functionGroup.Id.Regularity, functionGroup.Id.Regular,
                controlGroup.Id.Name, controlGroup.Id.Regular);
        }
        #endregion UpdateAssignment

        #region Events Management

        /// <summary>
        /// Stores the query show mode and republishes state; a value of any other type trips an
        /// assertion and is otherwise ignored.
        /// </summary>
        private void OnCurrentShowModeChanged(object sender, ValueEventArgs value)
        {
            EnumValueEventArgs<ShowMode> showModeValue = value as EnumValueEventArgs<ShowMode>;

            if (showModeValue == null)
            {
                PriroraAssert.Assert(false, $"Received invalid ValueEventArgs for query ShowMode. {value}");
                return;
            }
            m_currentQueryModeShowMode = showModeValue.EnumValue;
            OnSomeStateChanged();
        }

        /// <summary>
        /// Clears only the queried tile id. m_queryActive stays set until OnSwapCompleted, and the
        /// thread then falls back to that flag.
        /// </summary>
        private void OnQueryWindowClosed()
        {
            m_currentQueryTileId = null;
            OnSomeStateChanged();
        }

        /// <summary>
        /// Records the queried tile so the thread can compare its swapped id with this tile's id.
        /// </summary>
        private void OnQueryWindowOpened(OnQueryInfo info)
        {
            m_queryActive = true;
            m_currentQueryTileId = info.QueriedTileId;
            OnSomeStateChanged();
        }

        /// <summary>
        /// A completed swap ends the query for the flag-based check; the queried tile id is left as
        /// it was.
        /// </summary>
        private void OnSwapCompleted()
        {
            m_queryActive = false;
            OnSomeStateChanged();
        }

        /// <summary>
        /// LED On means flip to fader. The thread then puts path functions on the strip faders and
        /// fader-side functions on the strip encoders.
        /// </summary>
        private void OnFlipToFaderPress(object sender, ValueEventArgs value)
        {
            var ledValue = value as LedValueEventArgs;

            if (ledValue == null)
            {
                PriroraAssert.Assert(false, $"Received invalid ValueEventArgs for Flip to fader state. {value}");
                return;
            }

            this.m_flipToFader = ledValue.LedStatus == LedStatus.On;
            OnSomeStateChanged();
        }

        /// <summary>
        /// True when the follow detail mode is on and a details view is showing.
        /// </summary>
        private bool FollowDetailActive =>
            m_isPathLocked
            && (m_channelPopupVisible || m_queryViewActive || m_fxDetailsVisible || m_matrixDetailsEnabled || m_talkbackDetailsVisible);

        /// <summary>
        /// Switches the followed layer when the banked name differs and returns whether it did. The
        /// same name returns false, so the existing subscription and wrapper are kept.
        /// </summary>
        private bool OnLayerMovedForLayer(string layerName)
        {
            if (m_currentPathLockedLayerName == layerName)
                return false;

            // Unsubscribes and disposes the old layer, or its SpillingLayer wrapper, before
            // replacing it, so it no longer triggers updates here.
            if (m_pathLockedLayer != null)
            {
                m_pathLockedLayer.OnLayerChanged -= OnLayerMovedForLayerLock;
                var disposable = m_pathLockedLayer as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            m_pathLockedLayer = PathLockLayerManager.Instance.GetPathLockedLayer(layerName);
            if (m_pathLockedLayer != null)
            {
                // Wrapping happens after lookup, so OnLayerChanged is subscribed on the wrapper
                // rather than on the layer returned by PathLockLayerManager.
                if (m_spillable)
                    m_pathLockedLayer=new SpillingLayer(m_pathLockedLayer);
                m_currentPathLockedLayerName = layerName;
                m_pathLockedLayer.OnLayerChanged += OnLayerMovedForLayerLock;
            }
            else
            {
                // An unknown name leaves no followed layer and still returns true. The caller
                // republishes, and outside matrix mode the strips get blank functions and lock
                // LEDs off.
                m_currentPathLockedLayerName = null;
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Unknown layer {0}", layerName);
            }

            // The spill handler is told of every layer switch, including one to a null layer.
            if(_spillingLedsHandler!=null)
                _spillingLedsHandler.DeployAddin(m_pathLockedLayer, m_currentPathLockedLayerName);

            return true;
        }

        /// <summary>
        /// Filters layer changes to the window this tile shows. With m_pathLockedLayerIndex 32, a
        /// change over 40..45 triggers an update, one over 50..60 does not, and an end index of -1
        /// counts as reaching every later element.
        /// </summary>
        private void OnLayerMovedForLayerLock(int startLayerIndex, int endLayerIndex)
        {
            if (startLayerIndex <= m_pathLockedLayerIndex + 16)
            {
                if (m_pathLockedLayerIndex <= endLayerIndex || endLayerIndex == -1)
                {
                    OnSomeStateChanged();
                }
            }
        }

        /// <summary>
        /// A bank has been assigned to the tile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void OnBankToTileChanged(object sender, ValueEventArgs value)
        {
            // The layer is checked before the index, so a new layer name is subscribed before the
            // index is stored; a name change, an index change or both republish state once.
            var layerValue = value as LayerPositionValueEventArgs;
            PriroraAssert.Assert(layerValue != null, "Expected a LayerPositionValueEventArgs");
            if (layerValue == null)
                return;

            bool layerChanged = OnLayerMovedForLayer(layerValue.LayerName);
            bool indexChanged = !(m_pathLockedLayerIndex == layerValue.LayerIndex);
            m_pathLockedLayerIndex = layerValue.LayerIndex;
            if (layerChanged || indexChanged)
            {
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// Without valid output, follow mode counts as not locked, so FollowDetailActive turns
        /// false.
        /// </summary>
        private void OnFollowChannelModePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_followChannelModeOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_followChannelModeOutputValid)
            {
                OnFollowDetailModeChanged(false);
            }
        }

        /// <summary>
        /// The LED is inverted for locking: Off is read as path locked and On as unlocked.
        /// </summary>
        private void OnFollowChannelModeChanged(object sender, ValueEventArgs value)
        {
            if (m_followChannelModeOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                bool isPathLocked = (ledValue.LedStatus == LedStatus.Off);
                OnFollowDetailModeChanged(isPathLocked);
            }
        }

        /// <summary>
        /// Republishes only on a real change, which avoids a redundant pass of the assignment
        /// thread.
        /// </summary>
        private void OnFollowDetailModeChanged(bool isPathLocked)
        {
            if (m_isPathLocked != isPathLocked)
            {
                m_isPathLocked = isPathLocked;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnFollowDetailModeChanged {isPathLocked}");
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// Without valid output the channel popup counts as hidden.
        /// </summary>
        private void OnChannelPopupVisiblePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_channelPopupVisibleOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_channelPopupVisibleOutputValid)
            {
                OnChannelPopupVisibleChanged(false);
            }
        }

        private void OnChannelPopupVisibleChanged(object sender, ValueEventArgs value)
        {
            if (m_channelPopupVisibleOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                bool channelPopupVisible = ledValue.LedStatus == LedStatus.On;
                OnChannelPopupVisibleChanged(channelPopupVisible);
            }
        }

        /// <summary>
        /// The popup affects FX visibility only through the insert-details branch of
        /// UpdateFxVisible, so that is recomputed only when the insert page is selected.
        /// </summary>
        private void OnChannelPopupVisibleChanged(bool channelPopupVisible)
        {
            if (m_channelPopupVisible != channelPopupVisible)
            {
                m_channelPopupVisible = channelPopupVisible;
                if (m_matrixDetailsVisible)
                {
                    UpdateFxVisible();
                }
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnChannelPopupVisibleChanged {channelPopupVisible}");
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// Without valid output the channel view counts as inactive.
        /// </summary>
        private void OnChanViewActivePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_chanViewActiveOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_chanViewActiveOutputValid)
            {
                OnChanViewActiveChanged(false);
            }
        }

        private void OnChanViewActiveChanged(object sender, ValueEventArgs value)
        {
            if (m_chanViewActiveOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                var isActive = ledValue.LedStatus == LedStatus.On;
                OnChanViewActiveChanged(isActive);
            }
        }

        /// <summary>
        /// Channel view is part of the insert-details rule, so FX visibility is recomputed before
        /// publishing; the snapshot copies m_fxDetailsVisible.
        /// </summary>
        private void OnChanViewActiveChanged(bool isActive)
        {
            if (m_chanViewActive != isActive)
            {
                m_chanViewActive = isActive;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnChanViewActiveChanged {isActive}");
                UpdateFxVisible();
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// Without valid output the screen query view counts as inactive.
        /// </summary>
        private void OnScreenQueryViewActivePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_screenQueryViewActiveOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_screenQueryViewActiveOutputValid)
            {
                OnScreenQueryViewActiveChanged(false);
            }
        }

        private void OnScreenQueryViewActiveChanged(object sender, ValueEventArgs value)
        {
            if (m_screenQueryViewActiveOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                var isActive = ledValue.LedStatus == LedStatus.On;
                OnScreenQueryViewActiveChanged(isActive);
            }
        }

        /// <summary>
        /// Recomputes FX visibility before publishing so the snapshot carries the new
        /// m_fxDetailsVisible.
        /// </summary>
        private void OnScreenQueryViewActiveChanged(bool isActive)
        {
            if (m_queryViewActive != isActive)
            {
                m_queryViewActive = isActive;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnScreenQueryActiveChanged {isActive}");
                UpdateFxVisible();
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// Without valid output the talkback groups view counts as inactive.
        /// </summary>
        private void OnTalkbackGroupsViewActivePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_talkbackGroupsViewActiveOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_talkbackGroupsViewActiveOutputValid)
            {
                OnTalkbackGroupsViewActiveChanged(false);
            }
        }

        private void OnTalkbackGroupsViewActiveChanged(object sender, ValueEventArgs value)
        {
            if (m_talkbackGroupsViewActiveOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                var isActive = ledValue.LedStatus == LedStatus.On;
                OnTalkbackGroupsViewActiveChanged(isActive);
            }
        }

        /// <summary>
        /// Talkback is a host view for insert details and also feeds FollowDetailActive, so both
        /// are refreshed before publishing.
        /// </summary>
        private void OnTalkbackGroupsViewActiveChanged(bool isActive)
        {
            if (m_talkbackDetailsVisible != isActive)
            {
                m_talkbackDetailsVisible = isActive;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} UpdateTalkbackGroupsViewActiveMode {isActive}");
                UpdateFxVisible();
                OnSomeStateChanged();
            }
        }

        /// <summary>
        /// Without valid output the FX rack counts as hidden.
        /// </summary>
        private void OnFxRackVisiblePrepareChanged(object sender, PrepareEventArgs args)
        {
            m_fxRackVisibleOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_fxRackVisibleOutputValid)
            {
                OnFxRackVisibleChanged(false);
            }
        }

        private void OnFxRackVisibleChanged(object sender, ValueEventArgs value)
        {
            if (m_fxRackVisibleOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                bool fxRackVisible = ledValue.LedStatus == LedStatus.On;
                OnFxRackVisibleChanged(fxRackVisible);
            }
        }

        /// <summary>
        /// A visible FX rack overrides insert details in UpdateFxVisible, so every change
        /// recomputes FX visibility.
        /// </summary>
        private void OnFxRackVisibleChanged(bool fxRackVisible)
        {
            if (m_fxMixerVisible != fxRackVisible)
            {
                m_fxMixerVisible = fxRackVisible;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnFxRackVisibleChanged {fxRackVisible}");
                UpdateFxVisible();
                OnSomeStateChanged();
            }
        }

        /// <summary>
        /// Invalid output clears the selected path to null, which the bay treats as no selection
        /// and fills with blank functions.
        /// </summary>
        private void OnSelectedPathPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_selectedPathOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_selectedPathOutputValid)
            {
                OnSelectedPathChanged(null);
            }
        }

        private void OnSelectedPathChanged(object sender, ValueEventArgs args)
        {
            if (m_selectedPathOutputValid)
            {
                var pathValue = args as RegularityRegularValueEventArgs;
                if (pathValue == null)
                    return;

                OnSelectedPathChanged(pathValue);
            }
        }

        /// <summary>
        /// Stores a clone rather than the event args. State is republished only when follow detail
        /// is active, since bay path functions are used only then; a later change that activates
        /// follow detail publishes the stored value.
        /// </summary>
        private void OnSelectedPathChanged(RegularityRegularValueEventArgs value)
        {
            m_selectedPath = (RegularityRegularValueEventArgs)value?.Clone();
            if (FollowDetailActive)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnSelectedPathChanged {m_selectedPath}");
                OnSomeStateChanged();
            }
        }

        /// <summary>
        /// Invalid output clears the selected FX slot to null, which gives blank bay functions
        /// while FX details are visible.
        /// </summary>
        private void OnSelectedFxSlotPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_selectedFxSlotOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_selectedFxSlotOutputValid)
            {
                OnSelectedFxSlotChanged(null);
            }
        }

        private void OnSelectedFxSlotChanged(object sender, ValueEventArgs args)
        {
            if (m_selectedFxSlotOutputValid)
            {
                var slotValue = args as RegularityRegularValueEventArgs;
                if (slotValue == null)
                    return;

                OnSelectedFxSlotChanged(slotValue);
            }
        }

        /// <summary>
        /// Same rule as for the selected path: a clone is stored, and state is republished only
        /// while follow detail is active.
        /// </summary>
        private void OnSelectedFxSlotChanged(RegularityRegularValueEventArgs value)
        {
            m_selectedFxSlot = (RegularityRegularValueEventArgs)value?.Clone();
            if (FollowDetailActive)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnSelectedFxSlotChanged {m_selectedFxSlot?.Regular}");
                OnSomeStateChanged();
            }
        }

        
        /// <summary>
        /// Without valid output the insert page counts as not selected.
        /// </summary>
        private void OnDetailsInsertSelectedPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_detailsInsertSelectedOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_detailsInsertSelectedOutputValid)
            {
                OnDetailsInsertSelectedChanged(false);
            }
        }

        private void OnDetailsInsertSelectedChanged(object sender, ValueEventArgs value)
        {
            if (m_detailsInsertSelectedOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                var isActive = ledValue.LedStatus == LedStatus.On;
                OnDetailsInsertSelectedChanged(isActive);
            }
        }

        /// <summary>
        /// The insert page matters only when a popup, query or talkback view is open. Otherwise the
        /// flag is stored without recomputing FX visibility or republishing.
        /// </summary>
        private void OnDetailsInsertSelectedChanged(bool isActive)
        {
            if (m_matrixDetailsVisible != isActive)
            {
                m_matrixDetailsVisible = isActive;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                    $"0x{m_tileId:x4} OnDetailsInsertSelectedChanged {isActive}");
                if (m_channelPopupVisible || m_queryViewActive || m_talkbackDetailsVisible)
                {
                    UpdateFxVisible();
                    OnSomeStateChanged();
                }
            }
        }

        /// <summary>
        /// Derives FX visibility: the FX rack takes precedence, and otherwise insert details show
        /// when the insert page is selected and a host view is open. Example: rack hidden, insert
        /// page selected, query view active gives (false, true) and m_fxDetailsVisible true, so the
        /// bay gets BayFPFunctions.FX.
        /// </summary>
        protected void UpdateFxVisible()
        {
            bool newFxVisible, newInsertDetailsVisible;

            if (m_fxMixerVisible)
            {
                newFxVisible = true;
                newInsertDetailsVisible = false;
            }
            else if (m_matrixDetailsVisible &&
                     ((m_chanViewActive && m_channelPopupVisible) || m_queryViewActive || m_talkbackDetailsVisible))
            {
                newInsertDetailsVisible = true;
                newFxVisible = false;
            }
            else
            {
                newFxVisible = false;
                newInsertDetailsVisible = false;
            }

            // The subclass hook runs before m_fxDetailsVisible is updated, and on every call even
            // when nothing changed.
            OnFxDetailsVisibilityChanged(newFxVisible, newInsertDetailsVisible);
            m_fxDetailsVisible = newFxVisible || newInsertDetailsVisible;
        }

        /// <summary>
        /// Virtual hook, empty here, for subclasses that react to the FX rack and insert details
        /// visibility.
        /// </summary>
        protected virtual void OnFxDetailsVisibilityChanged(bool fxRackVisible, bool insertDetailsVisible)
        {
        }

        /// <summary>
        /// Without valid output the matrix counts as not visible.
        /// </summary>
        private void OnMatrixVisiblePrepareChanged(object sender, PrepareEventArgs args)
        {
            this.m_matrixVisibleOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!this.m_matrixVisibleOutputValid)
            {
                OnMatrixVisibleChanged(false);
            }
        }

        private void OnMatrixVisibleChanged(object sender, ValueEventArgs value)
        {
            if (this.m_matrixVisibleOutputValid)
            {
                var ledValue = value as LedValueEventArgs;
                if (ledValue == null)
                    return;
                bool matrixVisible = ledValue.LedStatus == LedStatus.On;
                OnMatrixVisibleChanged(matrixVisible);
            }
        }

        /// <summary>
        /// Matrix visibility switches the strips to matrix functions while follow detail is active,
        /// and it hides detail from the bay.
        /// </summary>
        private void OnMatrixVisibleChanged(bool matrixVisible)
        {
            if (m_matrixDetailsEnabled != matrixVisible)
            {
                m_matrixDetailsEnabled = matrixVisible;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"0x{m_tileId:x4} OnMatrixVisibleChanged {matrixVisible}");
                OnSomeStateChanged();
            }
        }

        /// <summary>
        /// Invalid output resets to matrix 0, start 0. Matrix 0 lies outside
        /// 1..LayerThatFollowsPathCount, so no matrix layer is published.
        /// </summary>
        private void OnMatrixBankToScreenPrepareChanged(object sender, PrepareEventArgs args)
        {
            m_matrixBankToScreenOutputValid = args.OutputValid == OutputValidity.Enabled;

            if (!m_matrixBankToScreenOutputValid)
            {
                OnMatrixBankToScreenChanged(0, 0);
            }
        }

        /// <summary>
        /// Matrix numbers outside 1..LayerThatFollowsPathCount are logged and dropped; with no
        /// matrices every number is rejected.
        /// </summary>
        private void OnMatrixBankToScreenChanged(object sender, ValueEventArgs value)
        {
            if (m_matrixBankToScreenOutputValid)
            {
                var matrixValue = value as MatrixBankValueEventArgs;
                if (matrixValue == null)
                    return;

                if (matrixValue.MatrixNum < 1 || matrixValue.MatrixNum > LayerThatFollowsPathCount)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, $"Received matrix num {matrixValue.MatrixNum}");
                    return;
                }

                OnMatrixBankToScreenChanged(matrixValue.MatrixNum, matrixValue.StartLayerIndex);
            }
        }

        /// <summary>
        /// Always stores the banked matrix and start index, but republishes only when matrix
        /// functions are currently shown.
        /// </summary>
        private void OnMatrixBankToScreenChanged(int matrixIndex, int startLayerIndex)
        {
            m_currentMatrixIndex = matrixIndex;
            m_matrixStartLayerIndex = startLayerIndex;

            if (this.m_matrixDetailsEnabled && FollowDetailActive)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnMatrixBankToScreen");
                OnSomeStateChanged();
            }
        }
        /// <summary>
        /// The sender's Regular, the matrix regular it was created with, keys the validity map;
        /// losing validity sets that matrix's follow source to 0.
        /// </summary>
        private void OnSelectedMatrixCrosspointPrepareChanged(object sender, PrepareEventArgs args)
        {
            var assignerControl = sender as AssignerControl;
            if (assignerControl != null)
            {
                var matrixIndex = ((AssignableControl)assignerControl).Regular;
                var outputValid = args.OutputValid == OutputValidity.Enabled;
                m_matrixSelectedCrosspointControlOuputValid[matrixIndex] = outputValid;

                if (!outputValid)
                {
                    OnSelectedMatrixCrosspointChanged(matrixIndex, 0);
                }
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"OnSelectedMatrixCrosspointPrepareChanged: sender {sender} isn't an AssignerControl");
            }
        }
        
        /// <summary>
        /// Validity is looked up by the sender's regular, while the stored source is keyed by the
        /// MatrixNum carried in the value.
        /// </summary>
        private void OnSelectedMatrixCrosspointChanged(object sender, ValueEventArgs value)
        {
            var assignerControl = sender as AssignerControl;
            if (assignerControl != null)
            {
                var testMatrixIndex = ((AssignableControl)assignerControl).Regular;
                bool outputValid;
                if (this.m_matrixSelectedCrosspointControlOuputValid.TryGetValue(testMatrixIndex, out outputValid) && outputValid)
                {
                    var matrixValue = value as MatrixCrosspointValueEventArgs;
                    if (matrixValue == null)
                        return;
                    var matrixIndex = matrixValue.MatrixNum;
                    OnSelectedMatrixCrosspointChanged(matrixIndex, matrixValue.InputNum);
                }
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"OnSelectedMatrixCrosspointChanged: sender {sender} isn't an AssignerControl");
            }
        }

        /// <summary>
        /// Example: matrix 2 with input 5 stores 5 in slot 1. State is republished only if matrix 2
        /// is on screen and matrix functions are shown.
        /// </summary>
        private void OnSelectedMatrixCrosspointChanged(int matrixIndex, int input)
        {
            if (matrixIndex < 1 || matrixIndex > LayerThatFollowsPathCount)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"Received matrix num {matrixIndex}");
                return;
            }

            this.m_matrixLayerFollowSources[matrixIndex - 1] = input;

            if (this.m_currentMatrixIndex == matrixIndex && this.m_matrixDetailsEnabled && FollowDetailActive)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnSelectedMatrixCrosspointChanged");
                OnSomeStateChanged();
            }
        }


        #endregion Events Management

        #region Assignment Thread

        /// <summary>
        /// Copies handler state into readOnlyState under the lock, then signals outside it. The
        /// thread copies under the same lock, so it never sees a half-written snapshot.
        /// </summary>
        private void OnSomeStateChanged()
        {
            lock (m_eventHandlingLockObject)
            {
                readOnlyState.followDetailActive = FollowDetailActive;
                readOnlyState.flipToFader = m_flipToFader;
                readOnlyState.matrixVisible = m_matrixDetailsEnabled;
                // Only a matrix number in 1..count selects a layer and follow source, so matrix 3
                // reads index 2 and anything else publishes null and 0.
                if (m_currentMatrixIndex >= 1 && m_currentMatrixIndex <= LayerThatFollowsPathCount)
                {
                    int index = m_currentMatrixIndex - 1;
                    readOnlyState.matrixLayer = m_matrixLayers[index];
                    readOnlyState.matrixFollowSource = m_matrixLayerFollowSources[index];
                }
                else
                {
                    readOnlyState.matrixLayer = null;
                    readOnlyState.matrixFollowSource = 0;
                }
                readOnlyState.matrixStartLayerIndex = m_matrixStartLayerIndex;
                readOnlyState.chanViewActive = m_chanViewActive;
                readOnlyState.screenQueryViewActive = m_queryViewActive;
                readOnlyState.talkbackGroupsViewActive = m_talkbackDetailsVisible;
                readOnlyState.fxDetailsVisible = m_fxDetailsVisible;
                readOnlyState.selectedFxSlot = m_selectedFxSlot;
                readOnlyState.selectedPath = m_selectedPath;
                readOnlyState.pathLockedLayer = m_pathLockedLayer;
                readOnlyState.pathLockedLayerIndex = m_pathLockedLayerIndex;
                readOnlyState.queryActive = m_queryActive;
                readOnlyState.showMode = m_currentQueryModeShowMode;
            }
            m_updateAssignmentsEvent.Set();
        }

        /// <summary>
        /// The bay shows follow detail only when matrix functions are not taking over the strips.
        /// </summary>
        private bool ShowsFollowDetailOnBay(AssignmentState state)
        {
            return state.followDetailActive && !state.matrixVisible;
        }

        /// <summary>
        /// Connects and disconnects the control groups according to the follow detail and flip to fader state.
        /// </summary>
        /// <param name="state"></param>
        private void UpdateControlGroupConnections(AssignmentState state)
        {
            // With bay detail, the bay switches and path label are connected and the strip
            // switches disconnected; flipToFader keeps either strip encoders plus bay fader or
            // strip faders plus bay encoder connected. Without bay detail, all bay groups are
            // disconnected and all strip groups connected.
            if (ShowsFollowDetailOnBay(state))
            {
                IEnumerable<ControlGroup> encoderGroups = RightGroup_EncoderControlGroup.Concat(new[] { LeftGroup_FaderControlGroup });
                IEnumerable<ControlGroup> faderGroups = RightGroup_FaderControlGroup.Concat(new[] { LeftGroup_EncoderControlGroup });
                IEnumerable<ControlGroup> controlGroupToTurnOn = new[] { LeftGroup_SwitchesControlGroup, LeftGroup_PathLabelControlGroup };
                IEnumerable<ControlGroup> controlGroupToTurnOff = RightGroup_SwitchesControlGroup;

                if (state.flipToFader)
                {
                    controlGroupToTurnOn = controlGroupToTurnOn.Concat(encoderGroups);
                    controlGroupToTurnOff = controlGroupToTurnOff.Concat(faderGroups);
                }
                else
                {
                    controlGroupToTurnOn = controlGroupToTurnOn.Concat(faderGroups);
                    controlGroupToTurnOff = controlGroupToTurnOff.Concat(encoderGroups);
                }

                // Disconnections are applied before connections.
                foreach (var controlGroup in controlGroupToTurnOff)
                {
                    controlGroup.SetDisconnectFromControls(true);
                }
                foreach (var controlGroup in controlGroupToTurnOn)
                {
                    controlGroup.SetDisconnectFromControls(false);
                }
            }
            else
            {
                foreach (var group in AllLeftPanelControlGroups)
                {
                    group.SetDisconnectFromControls(true);
                }

                foreach (var group in AllRightPanelControlGroups)
                {
                    group.SetDisconnectFromControls(false);
                }
            }
        }

        /// <summary>
        /// Loops for the life of the thread: WaitOne without a timeout only returns true, and each
        /// wake processes the latest snapshot.
        /// </summary>
        private void RunUpdateAssignments()
        {
            ThreadManager.Add();
            AssignmentState state = new AssignmentState();

            while (m_updateAssignmentsEvent.WaitOne())
            {
                try
                {
                    // Only the copy is taken under the lock; the assignment work runs unlocked, so
                    // handlers can keep publishing meanwhile.
                    lock (m_eventHandlingLockObject)
                    {
                        state.CopyState(readOnlyState);
                    }

                    bool isQueryActive;
                    // With a known queried tile, the query applies here when that tile's swapped
                    // id differs from this tile. Otherwise the flag set on open and cleared on
                    // swap decides.
                    if (m_currentQueryTileId.HasValue)
                    {
                        int trackedTileId = SwapManager.Instance.GetSwappedTileId(m_currentQueryTileId.Value);
                        isQueryActive = m_tileId != trackedTileId;
                    }
                    else
                    {
                        isQueryActive = state.queryActive;
                    }

                    // The page choice reads the live show mode field rather than the snapshot.
                    if (isQueryActive)
                    {
                        if (m_currentQueryModeShowMode == ShowMode.Talkback)
                        {
                            m_panPageCtrl.Send(SwitchValueEventArgs.On);
                        }
                        else
                        {
                            m_gainPageCtrl.Send(SwitchValueEventArgs.On);
                        }
                    }

                    // The condition reduces to state.followDetailActive: the LED is On both when
                    // the bay shows detail and when matrix functions are shown.
                    LeftGroup_ShowFadersFunc.SendToDisplays(ShowsFollowDetailOnBay(state) || (state.followDetailActive && state.matrixVisible) ? LedValueEventArgs.On : LedValueEventArgs.Off);

                    // Update left group assignments
                    if (ShowsFollowDetailOnBay(state))
                    {
                        // Bay detail uses FX functions for the selected FX slot when FX or insert
                        // details are visible, and path functions for the selected path otherwise.
                        FunctionGroupId functionGroupIdGroup;
                        string functionGroupName;
                        AssignerRegularity selectedFxSlotRegularity = 0;
                        int selectedFxSlotRegular = 0;

                        if (state.fxDetailsVisible)
                        {
                            functionGroupName = "BayFPFunctions.FX";
                            if (state.selectedFxSlot != null)
                            {
                                selectedFxSlotRegularity = state.selectedFxSlot.Regularity;
                                selectedFxSlotRegular = state.selectedFxSlot.Regular;
                            }
                        }
                        else
                        {
                            functionGroupName = "BayFPFunctions.Path";
                            if (state.selectedPath != null)
                            {
                                selectedFxSlotRegularity = state.selectedPath.Regularity;
                                selectedFxSlotRegular = state.selectedPath.Regular;
                            }
                        }

                        // A regularity of 0, including the case of no selection, gives the bay
                        // blank functions.
                        if (selectedFxSlotRegularity != 0)
                        {
                            functionGroupIdGroup = new FunctionGroupId(functionGroupName, selectedFxSlotRegularity,
                                selectedFxSlotRegular);
                        }
                        else
                        {
                            functionGroupIdGroup = BlankLeftFunctions;
                        }

                        // Detail functions go to the bay switches and to whichever of fader or
                        // encoder flipToFader selects; UpdateControlGroupConnections disconnects
                        // the other one.
                        AssignControlGroupFnGroup(LeftGroup_SwitchesControlGroup,functionGroupIdGroup);
                        AssignControlGroupFnGroup(
                            state.flipToFader
                                ? LeftGroup_FaderControlGroup
                                : LeftGroup_EncoderControlGroup,
                            functionGroupIdGroup);
                    }

                    // Update right group assignments
                    int faderTileIndex = state.pathLockedLayerIndex;
                    // Strip i follows layer element pathLockedLayerIndex + i, so with index 32 the
                    // strips 0 to 15 show elements 32 to 47.
                    for (var i = 0; i < 16; ++i)
                    {
                        int primaryRegular = 0;
                        AssignerRegularity primaryRegularity = 0;

                        // The element's Locked flag drives the strip's lock LED. With no layer the
                        // LED is off and primaryRegularity stays 0.
                        if (state.pathLockedLayer != null)
                        {
                            LayerElementFlagEnum layerElementFlags;
                            state.pathLockedLayer.GetElementAt(faderTileIndex, out primaryRegular, out primaryRegularity, out layerElementFlags);

                            bool isLocked = LayerElementFlagEnumHelper.IsSet(layerElementFlags, LayerElementFlagEnum.Locked);
                            RightGroup_IsPathLocked[i].SendToDisplays(isLocked ? LedValueEventArgs.On : LedValueEventArgs.Off);
                        }
                        else
                        {
                            RightGroup_IsPathLocked[i].SendToDisplays(LedValueEventArgs.Off);
                        }

                        // Fader-side ids for path-fader, query encoder and query fader functions;
                        // all fall back to blank when the strip has no element.
                        var faderGroupId = (primaryRegularity != 0) ? new FunctionGroupId(StripPathFaderFunctions, primaryRegularity, primaryRegular) : BlankRightFunctions;
                        var queryEncoderGroupId = (primaryRegularity != 0) ? new FunctionGroupId(StripQueryEncoderFunctions, primaryRegularity, primaryRegular) : BlankRightFunctions;
                        var queryFaderGroupId = (primaryRegularity != 0) ? new FunctionGroupId(StripQueryFaderFunctions, primaryRegularity, primaryRegular) : BlankRightFunctions;

                        FunctionGroupId functionGroupId;

                        // In matrix mode a strip gets matrix functions only with a follow source,
                        // a non-empty matrix layer and a non-zero regularity at
                        // matrixStartLayerIndex + i; the follow source becomes the id's fourth
                        // value.
                        if (Options.Options.HasMatrices && state.followDetailActive && state.matrixVisible)
                        {
                            if (state.matrixFollowSource != 0 &&
                                state.matrixLayer != null && !state.matrixLayer.IsEmpty &&
                                state.matrixLayer.GetRegular(state.matrixStartLayerIndex + i, out int matrixLayerIndex, out AssignerRegularity matrixLayerRegularity) &&
                                matrixLayerRegularity != 0)
                            {
                                functionGroupId = new FunctionGroupId("StripFPMatrixFunctions", matrixLayerRegularity, matrixLayerIndex, state.matrixFollowSource);
                            }
                            else
                            {
                                functionGroupId = BlankRightFunctions;
                            }
                        }
                        else if (primaryRegularity != 0)
                        {
                            // ShowFaders stays off unless talkback query faders are allowed;
                            // outside a query the strip gets normal path functions.
                            var ledStatus = LedValueEventArgs.Off;
                            if (isQueryActive)
                            {
                                // Presets keep path functions, while Faders and Talkback put query
                                // encoder functions on the strip. Talkback also moves query fader
                                // functions to the fader side and lights ShowFaders when
                                // CanShowQueryFaders allows.
                                switch (state.showMode)
                                {
                                    case ShowMode.Presets:
                                        functionGroupId = new FunctionGroupId(StripPathFunctions, primaryRegularity, primaryRegular);
                                        break;
                                    case ShowMode.Faders:
                                        functionGroupId = queryEncoderGroupId;
                                        break;
                                    case ShowMode.Talkback:
                                        functionGroupId = queryEncoderGroupId;
                                        if (!CanShowQueryFaders(primaryRegularity)) 
                                            break;
                                        faderGroupId = queryFaderGroupId;
                                        ledStatus = LedValueEventArgs.On;
                                        break;
                                    default:
                                        // Any other show mode throws; the catch below logs it as
                                        // Critical and the rest of this pass is skipped.
                                        throw new ArgumentOutOfRangeException();
                                }
                            }
                            else
                            {
                                functionGroupId = new FunctionGroupId(StripPathFunctions, primaryRegularity, primaryRegular);
                            }

                            // Only strips with an element outside matrix mode have their
                            // ShowFaders LED written here.
                            RightGroup_ShowFadersFunc[i].SendToDisplays(ledStatus);
                        }
                        else
                        {
                            functionGroupId = BlankRightFunctions;
                        }

                        // Switches and the flip-selected group are assigned only when the bay is
                        // not showing detail; with bay detail those groups are disconnected and
                        // keep their last assignment.
                        if (!ShowsFollowDetailOnBay(state))
                        {
                            AssignControlGroupFnGroup(RightGroup_SwitchesControlGroup[i], functionGroupId);
                            AssignControlGroupFnGroup(state.flipToFader ? RightGroup_FaderControlGroup[i]: RightGroup_EncoderControlGroup[i],functionGroupId);
                        }
                        

                        // The path label and the other of encoder or fader always get the
                        // fader-side functions. With flipToFader false the encoder holds path
                        // functions and the fader holds path-fader functions; true swaps them.
                        AssignControlGroupFnGroup(RightGroup_PathLabelControlGroup[i], faderGroupId);
                        AssignControlGroupFnGroup(state.flipToFader ? RightGroup_EncoderControlGroup[i]: RightGroup_FaderControlGroup[i], faderGroupId);


                        ++faderTileIndex;
                    }

                    // Connections are updated once, after every strip has been assigned in this
                    // pass.
                    UpdateControlGroupConnections(state);

                    // Turn on FlipToFaders
                    if (RightGroup_FlipToFaderFunc != null)
                    {
                        // Every strip's flip LED mirrors the tile-wide flipToFader state.
                        foreach (var flipToFader in RightGroup_FlipToFaderFunc)
                        {
                            flipToFader.SendToDisplays((state.flipToFader) ? LedValueEventArgs.On : LedValueEventArgs.Off);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged as Critical and the loop waits for the next signal,
                    // unless ProcessUtil.UnhandledExceptionsTerminateProcess asks for a rethrow,
                    // which ends this thread's loop.
                    TraceSource.TraceEvent(TraceEventType.Critical, 0, e.ToString());
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
            }
        }

        /// <summary>
        /// Query fader functions are allowed for every regularity when VCA control is enabled;
        /// otherwise VCABayGroup elements are excluded.
        /// </summary>
        private bool CanShowQueryFaders(AssignerRegularity primaryRegularity)
        {
            if (Options.Options.HasVcaControl)
            {
                return true;
            }
            return !(primaryRegularity == AssignerRegularity.VCABayGroup);
        }

        #endregion Assignment Thread

        /// <summary>
        /// Value-type snapshot of everything the thread needs. Reference fields such as layers and
        /// selections are copied as references, so both snapshots point at the same objects.
        /// </summary>
        private struct AssignmentState
        {
            public bool followDetailActive;
            public bool flipToFader;
            public bool matrixVisible;
            public MatrixLayer matrixLayer;
            public int matrixFollowSource;
            public int matrixStartLayerIndex;
            public bool chanViewActive;
            public bool screenQueryViewActive;
            public bool talkbackGroupsViewActive;
            public bool fxDetailsVisible;
            public RegularityRegularValueEventArgs selectedFxSlot;
            public RegularityRegularValueEventArgs selectedPath;
            public IAssignerLayer pathLockedLayer;
            public int pathLockedLayerIndex;
            public bool queryActive;
            public ShowMode showMode;

            /// <summary>
            /// Copies every field from state; the thread calls it under the lock, so its local copy
            /// matches a single publish.
            /// </summary>
            public void CopyState(AssignmentState state)
            {
                this.followDetailActive = state.followDetailActive;
                this.flipToFader = state.flipToFader;
                this.matrixVisible = state.matrixVisible;
                this.matrixLayer = state.matrixLayer;
                this.matrixFollowSource = state.matrixFollowSource;
                this.matrixStartLayerIndex = state.matrixStartLayerIndex;
                this.chanViewActive = state.chanViewActive;
                this.screenQueryViewActive = state.screenQueryViewActive;
                this.talkbackGroupsViewActive = state.talkbackGroupsViewActive;
                this.fxDetailsVisible = state.fxDetailsVisible;
                this.selectedFxSlot = state.selectedFxSlot;
                this.selectedPath = state.selectedPath;
                this.pathLockedLayer = state.pathLockedLayer;
                this.pathLockedLayerIndex = state.pathLockedLayerIndex;
                this.queryActive = state.queryActive;
                this.showMode = state.showMode;
            }
        }
    }
}
