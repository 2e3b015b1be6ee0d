/*
 * Keeps at most one path select function selected across every layerable path regularity and
 * regular, and mirrors that selection through an invisible master control. The constructor runs
 * once for the static instance. It builds one PathSelectFunction per regularity/regular pair and
 * wires the master control's display and prepare events. It also registers one screen-select
 * control per channel tile. Selection reaches this class in two ways. Remote display changes
 * arrive through DeselectPreviousFunctionAndSelectFunction. Local changes arrive through
 * function_OnSelect, which also sends the result out. A default regularity with regular 0 means
 * that nothing is selected.
 */
using System.Collections.Generic;
using System.Diagnostics;
using GraphicsAssigner;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIConfig;

using PRIRORA.UtilsLib;
using Assigner=PRIRORA.AssignerLib.Assigner;
using System.Linq;

namespace PRIRORA.GraphicsAssignerLib
{
    public class MasterSelectedPathBlock
    {
        #region STATICS

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MasterSelectedPathBlock");
        /// <summary>
        /// Built when the type initialises, so all the assigner registrations in the constructor
        /// happen then; GetBlock hands out this instance.
        /// </summary>
        private static readonly MasterSelectedPathBlock OurInstance = new MasterSelectedPathBlock();

        #endregion

        #region MEMBER

        /// <summary>
        /// Filled once in the constructor; a lookup for any other pair logs an error and yields
        /// null.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PathSelectFunction> _crosspointPathSelectFunctions =
            new Dictionary<RegularAndRegularity, PathSelectFunction>();

        private readonly AutoEventAssignerControl _masterSelectedPathBlockCtrlAutoEventAssignerControl;
        private readonly List<AutoEventAssignerControl> _pathSelectScreenSelectCtrlAutoEventAssignerControlList = new List<AutoEventAssignerControl>();
        /// <summary>
        /// Holds only the control created last in the tile loop; the list holds all of them.
        /// </summary>
        private readonly AutoEventAssignerControl _pathSelectScreenSelectCtrlAutoEventAssignerControl;

        /// <summary>
        /// The currently selected function, or null when nothing is selected.
        /// </summary>
        private PathSelectFunction _pathSelectFunction;

        #endregion

        private MasterSelectedPathBlock()
        {
            foreach (AssignerRegularity regularity in PathRegularityConfig.AllLayerablePathRegularities)
            {
                foreach (int regular in regularity.AllRegulars())
                {
                    _crosspointPathSelectFunctions[new RegularAndRegularity(regularity, regular)] =
                            ConstructIsSelectedFunction(regularity, regular);
                }
            }

            _masterSelectedPathBlockCtrlAutoEventAssignerControl = new AutoEventAssignerControl("MasterSelectedPathBlockCtrl", AssignerRegularity.System, 0, 0);
            _masterSelectedPathBlockCtrlAutoEventAssignerControl.DisplayChanged += DeselectPreviousFunctionAndSelectFunction;
            _masterSelectedPathBlockCtrlAutoEventAssignerControl.PrepareChanged += OnPrepareChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(_masterSelectedPathBlockCtrlAutoEventAssignerControl, "MasterSelectedPath",
                AssignerRegularity.Extra, 0, 0, AssignerFunctionLocation.Invisible);

            foreach (var tileConfig in ConsoleHardwareConfigStore.GetTileConfigs().Where(x => x.TileType.IsChannelTileType()))
            {
                // Every tile's control has the same name; they differ only by the tile regular.
                string controlName = $"PathSelectScreenSelectCtrl";
                _pathSelectScreenSelectCtrlAutoEventAssignerControl =
                    new AutoEventAssignerControl(controlName, AssignerRegularity.System, tileConfig.Regular, 0);
                _pathSelectScreenSelectCtrlAutoEventAssignerControlList.Add(_pathSelectScreenSelectCtrlAutoEventAssignerControl);
                AssignerLib.Assigner.TheAssigner.AssignByName(_pathSelectScreenSelectCtrlAutoEventAssignerControl,
                    "PathSelectToScreenSelect",
                    AssignerRegularity.Channel, tileConfig.Regular, 0, AssignerFunctionLocation.Invisible);
            }
        }


        /// <summary>
        /// When a prepare occurs, the current selection is sent again; with nothing selected,
        /// nothing is sent.
        /// </summary>
        private void OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            if (_pathSelectFunction != null)
            {
                _masterSelectedPathBlockCtrlAutoEventAssignerControl.Send(new RegularityRegularValueEventArgs(_pathSelectFunction.Regularity, _pathSelectFunction.Regular));
            }
        }

        private void DeselectPreviousFunctionAndSelectFunction(object sender, ValueEventArgs eventArgs)
        {
            // Events of any other type are ignored.
            if (!(eventArgs is RegularityRegularValueEventArgs selectedConstructionLimitRegularEventArgs)) return;
            // A default regularity is the "nothing selected" value sent by function_OnSelect.
            if (selectedConstructionLimitRegularEventArgs.Regularity == default(AssignerRegularity))
            {
                if (_pathSelectFunction != null)
                {
                    _pathSelectFunction.Selected = false;
                    _pathSelectFunction = null;
                }
            }
            else
            {
                PathSelectFunction func =
                    GetIsSelectedFunction(selectedConstructionLimitRegularEventArgs.Regularity,
                        selectedConstructionLimitRegularEventArgs.Regular);
                // This is set even when func is already current; the previous function is cleared
                // only when it differs.
                func.Selected = true;
                if (_pathSelectFunction != func)
                {
                    if (_pathSelectFunction != null)
                    {
                        _pathSelectFunction.Selected = false;
                    }
                    _pathSelectFunction = func;
                }
            }
        }

        #region Crosspoint selecting

        public PathSelectFunction GetIsSelectedFunction(AssignerRegularity regularity, int regular)
        {
            // On a miss, TryGetValue leaves func null, which is returned after the error is
            // traced.
            if (!_crosspointPathSelectFunctions.TryGetValue(new RegularAndRegularity(regularity, regular), out var func))
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "No Selected Function exists for {0} {1}.",regularity, regular);
            }

            return func;
        }

        private PathSelectFunction ConstructIsSelectedFunction(AssignerRegularity regularity, int regular)
        {
            // All functions share this caption and index 0, and differ only by regularity and
            // regular.
            string caption = "IsMasterSelectedPath";
            return new PathSelectFunction(caption, regularity, regular, 0, this, false);
        }

        /// <summary>
        /// Only called by PathSelectFunction when local value changes (either Select or Deselect)
        /// </summary>
        public bool function_OnSelect(PathSelectFunction function, bool selected)
        {
            // The new function is stored before the old one is cleared. If clearing the old one's
            // Selected calls back here with selected false, the old one is then no longer current,
            // so no "nothing selected" message goes out.
            if (selected)
            {
                if (_pathSelectFunction != function)
                {
                    PathSelectFunction oldPathSelectFunction = _pathSelectFunction;
                    _pathSelectFunction = function;
                    if (oldPathSelectFunction != null)
                    {
                        oldPathSelectFunction.Selected = false;
                    }
                }
                // Sent on every select, even when the function was already the current one.
                _masterSelectedPathBlockCtrlAutoEventAssignerControl.Send(new RegularityRegularValueEventArgs(function.Regularity, function.Regular));
            }
            else
            {
                // Deselecting a function that isn't current changes nothing and sends nothing.
                if (_pathSelectFunction == function)
                {
                    _pathSelectFunction = null;
                    _masterSelectedPathBlockCtrlAutoEventAssignerControl.Send(new RegularityRegularValueEventArgs(default(AssignerRegularity), 0));
                }
            }

            // The result is true in every case.
            return true;
        }

        /// <summary>
        /// The same tile event is sent to every channel tile's screen-select control.
        /// </summary>
        public void PathSelectedTileId(TileSwitchValueEventArgs tileArgs)
        {
            foreach (var control in _pathSelectScreenSelectCtrlAutoEventAssignerControlList)
            {
                control.Send(tileArgs);
            }
        }

        #endregion

        public static MasterSelectedPathBlock GetBlock()
        {
            return OurInstance;
        }
    }

}
