/*
 * Mirrors a network path-list control as a grid of on/off switch functions, one for each regular
 * of each supported regularity, and turns presses on those switches into add or remove requests on
 * the list. The nested PathListControl is assigned to the path-list function. Its Prepare stores
 * the prepare data and pushes validity and colour to every switch. Its Display passes the listed
 * path ids to UpdateSwitchesFromControl, which lights exactly the switches named. A
 * PathSwitchFunction's Input only sends a request through RequestAddPath or RequestRemovePath; the
 * switch's lit state changes only through SetSwitchState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Base class with a protected constructor: a subclass supplies the path-list function id, the
    /// switch function name and the regularities to build switches for, and may override the
    /// request and update methods.
    /// </summary>
    public class PathListSwitchFunctions
    {
        /// <summary>
        /// Created once in the constructor with a back reference to this object, so control events
        /// can reach the switch grid.
        /// </summary>
        protected readonly PathListControl m_pathListControl;
        /// <summary>
        /// Keyed first by regularity, then by regular. It is filled only in the constructor and is
        /// used for direct lookups when a path list arrives.
        /// </summary>
        protected readonly Dictionary<AssignerRegularity, Dictionary<int, PathSwitchFunction>> m_switchFunctions = new Dictionary<AssignerRegularity, Dictionary<int, PathSwitchFunction>>();
        /// <summary>
        /// When pathListControlId is null, pathListFunctionId must be non-null, because its name,
        /// regularity, regular and index build the default control id.
        /// </summary>
        protected PathListSwitchFunctions(NetworkFunctionId pathListFunctionId, string switchFunctionName, IEnumerable<AssignerRegularity> supportedRegularities, ControlId pathListControlId = null)
        {
            // The default control id appends ".Ctrl" to the function name, so "Foo" gives
            // "Foo.Ctrl", and keeps the same regularity, regular and index.
            ControlId pathId = pathListControlId ?? new ControlId(pathListFunctionId.Name + ".Ctrl", pathListFunctionId.Regularity, pathListFunctionId.Regular, pathListFunctionId.Index);
            m_pathListControl = new PathListControl(pathId, this);

            // Dictionary.Add throws on a repeated regularity, or on a regular repeated within one
            // regularity. Every switch shares switchFunctionName and uses index 0, so only the
            // regularity and regular tell switches apart.
            foreach(AssignerRegularity reg in supportedRegularities)
            {
                Dictionary<int, PathSwitchFunction> regularSwitches = new Dictionary<int, PathSwitchFunction>();
                foreach (int regular in AssignerRegularityHelper.AllRegulars(reg))
                    regularSwitches.Add(regular, new PathSwitchFunction(new FunctionId(switchFunctionName, reg, regular, 0), this));
                m_switchFunctions.Add(reg, regularSwitches);
            }

            // Assignment comes last, so if it leads to calls into the control, every switch
            // function already exists.
            if (pathListFunctionId != null)
                AssignToFunction(pathListFunctionId);
        }

        /// <summary>
        /// Trace source used by the nested control to report values of the wrong type and
        /// unsupported actions.
        /// </summary>
        private static readonly SeverityTraceSource dataMap = new SeverityTraceSource("PathListSwitchFunctions");

        /// <summary>
        /// Flattens both dictionary levels on every access, so each caller walks all switches of
        /// all regularities.
        /// </summary>
        protected IEnumerable<PathSwitchFunction> AllSwitchFunctions

            => m_switchFunctions.Values.SelectMany(pathDictionary => pathDictionary.Values);

        /// <summary>
        /// Public so the same control can be re-pointed at another path-list function; the target
        /// location is taken from the id itself.
        /// </summary>
        public void AssignToFunction(NetworkFunctionId pathListFunctionId)
            => AssignerLib.Assigner.TheAssigner.AssignById(m_pathListControl, pathListFunctionId, pathListFunctionId.Location);

        protected void SetSwitchState(bool switchActive)
        {
            foreach (PathSwitchFunction function in AllSwitchFunctions)
                function.SetSwitchState(switchActive);
        }

        protected void SetSwitchOutputValidity(OutputValidity outputValidity)
        {
            foreach (PathSwitchFunction function in AllSwitchFunctions)
                function.SetOutputValidity(outputValidity, true);
        }

        protected void SetSwitchColour(LedColourType baseColour)
        {
            foreach (PathSwitchFunction function in AllSwitchFunctions)
                function.SetBaseColour(baseColour, true);
        }

        /// <summary>
        /// Does nothing when no switch matches, for example a regularity that was not in
        /// supportedRegularities.
        /// </summary>
        protected void SetSwitchColour(LedColourType baseColour, AssignerRegularity regularity, int regular)
        {
            PathSwitchFunction function = SwitchFunctionForPath(regularity, regular);
            if (function != null)
                function.SetBaseColour(baseColour, true);
        }

        protected void SetSwitchColour(LedColourType baseColour, PathListValueEventArgs.PathId path)
        {
            SetSwitchColour(baseColour, path.Regularity, path.Regular);
        }

        /// <summary>
        /// Linear scan over every switch, matching on the function's own Regularity and Regular;
        /// returns null when none match.
        /// </summary>
        protected PathSwitchFunction SwitchFunctionForPath(AssignerRegularity regularity, int regular)
        {
            return AllSwitchFunctions.FirstOrDefault(pathFunction => pathFunction.Regularity == regularity && pathFunction.Regular == regular);
        }

        protected PathSwitchFunction SwitchFunctionForPath(PathListValueEventArgs.PathId path)
        {
            return SwitchFunctionForPath(path.Regularity, path.Regular);
        }

        /// <summary>
        /// Sends a one-path Add action through the control and leaves local switch state alone.
        /// </summary>
        protected virtual void RequestAddPath(AssignerRegularity regularity, int regular)
        {
            m_pathListControl.Send(new ActionPathListValueEventArgs(ActionPathListValueEventArgs.ValueAction.Add, new PathListValueEventArgs.PathId[] { new PathListValueEventArgs.PathId(regularity, regular) }));
        }

        protected virtual void RequestRemovePath(AssignerRegularity regularity, int regular)
        {
            m_pathListControl.Send(new ActionPathListValueEventArgs(ActionPathListValueEventArgs.ValueAction.Remove, new PathListValueEventArgs.PathId[] { new PathListValueEventArgs.PathId(regularity, regular) }));
        }

        /// <summary>
        /// First collects the switches named in the list; unknown regularities or regulars are
        /// skipped and repeats collapse in the set. Then it sets every switch, so any switch not
        /// listed is turned off. Example: with regulars 1 to 4 and the list {1, 3}, switches 1 and
        /// 3 go on and 2 and 4 go off. An empty list turns every switch off.
        /// </summary>
        protected virtual void UpdateSwitchesFromControl(IEnumerable<PathListValueEventArgs.PathId> activePathIds)
        {
            HashSet<PathSwitchFunction> activeFunctions = new HashSet<PathSwitchFunction>();

            foreach (PathListValueEventArgs.PathId activePath in activePathIds)
            {
                AssignerRegularity regularity = activePath.Regularity;
                int regular = activePath.Regular;

                if (m_switchFunctions.TryGetValue(regularity, out Dictionary<int, PathSwitchFunction> regularSwitches))
                    if (regularSwitches.TryGetValue(regular, out PathSwitchFunction switchFunction))
                        activeFunctions.Add(switchFunction);
            }

            foreach (PathSwitchFunction function in AllSwitchFunctions)
                function.SetSwitchState(activeFunctions.Contains(function));
        }

        /// <summary>
        /// Applies validity, then base colour, to every switch.
        /// </summary>
        protected virtual void PrepareSwitchesFromControl(PrepareEventArgs prepareData)
        {
            SetSwitchOutputValidity(prepareData.OutputValid);
            SetSwitchColour(prepareData.BaseColour);
        }

        protected class PathListControl : AssignerControl
        {
            private readonly PathListSwitchFunctions _pathListSwitchFunctions;
            /// <summary>
            /// Holds the most recent prepare data, which Display checks before applying a path
            /// list.
            /// </summary>
            private PrepareEventArgs _prepare;

            public PathListControl(ControlId controlId, PathListSwitchFunctions pathListSwitchFunctions) : base(controlId)
            {
                _pathListSwitchFunctions = pathListSwitchFunctions;
            }

            /// <summary>
            /// Static, so every control instance shares it. Nothing in this class adds to it, so
            /// when Prepare passes it on, the list is empty and every switch is turned off.
            /// </summary>
            private static readonly List<PathListValueEventArgs.PathId> lastPath = new List<PathListValueEventArgs.PathId>();
            /// <summary>
            /// Accepts only path-list values. Action values are accepted only when their action is
            /// Status. A list is applied only while the last prepare reported valid output.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                PathListValueEventArgs pathListValueEventArgs = e as PathListValueEventArgs;

                if (pathListValueEventArgs == null)
                {
                    dataMap.TraceEvent(TraceEventType.Error, 0, "PathListControl received value of type {0}, needs PathListValueEventArgs", e.GetType());
                    return;
                }

                // A plain PathListValueEventArgs that is not an action value passes this check.
                if (e is ActionPathListValueEventArgs actionValue && actionValue.PathAction != ActionPathListValueEventArgs.ValueAction.Status)
                {
                    dataMap.TraceEvent(TraceEventType.Error, 0, "PathListControl received unsupported action {0}", actionValue.PathAction);
                    return;
                }

                if (_prepare.OutputValid == OutputValidity.Valid)
                    CopyActivity(pathListValueEventArgs.PathIds);
            }

            /// <summary>
            /// Stores the data first, so later Display calls see the new validity. On non-valid
            /// output it clears the switches, then forwards validity and colour.
            /// </summary>
            public override void Prepare(PrepareEventArgs e)
            {
                _prepare = e;
                if (_prepare.OutputValid != OutputValidity.Valid)
                    CopyActivity(lastPath);
                _pathListSwitchFunctions.PrepareSwitchesFromControl(e);
            }

            private void CopyActivity(IEnumerable<PathListValueEventArgs.PathId> activePathIds)
            {
                _pathListSwitchFunctions.UpdateSwitchesFromControl(activePathIds);
            }
        }

        /// <summary>
        /// One switch per regularity and regular. It lights when the control reports its path as
        /// active, and a press asks for that path to be added or removed.
        /// </summary>
        protected class PathSwitchFunction : AssignerFunction
        {
            private readonly PathListSwitchFunctions _pathListSwitchFunctions;
            /// <summary>
            /// Tracks the last state set through SetSwitchState, not what the user pressed.
            /// </summary>
            private bool _active;

            public PathSwitchFunction(FunctionId functionId, PathListSwitchFunctions pathListSwitchFunctions) : base(functionId)
            {
                _pathListSwitchFunctions = pathListSwitchFunctions;
                AddLegends(Legend);
                _active = false;
                // Sends the initial Off LED, since _active starts false.
                CheckForm();
            }

            private static readonly string[] Legend = { "Link" };

            /// <summary>
            /// ActiveHigh requests an add and ActiveLow requests a remove. MomentarySwitchMakeDown
            /// requests the opposite of the current state, so a press on a lit switch asks for a
            /// remove. Every other switch event, and every non-switch value, sends nothing.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                if (e is SwitchValueEventArgs switchValue)
                {
                    bool? newSwitchState = null;
                    switch (switchValue.SwitchValue)
                    {
                        case SwitchEventType.ActiveLow:
                            newSwitchState = false;
                            break;
                        case SwitchEventType.ActiveHigh:
                            newSwitchState = true;
                            break;
                        case SwitchEventType.MomentarySwitchMakeDown:
                            newSwitchState = !_active;
                            break;
                        case SwitchEventType.ActiveValueChanged:
                        case SwitchEventType.MakeNullOnOfRequest:
                        case SwitchEventType.MakeOffRequest:
                        case SwitchEventType.MakeOnRequest:
                        case SwitchEventType.MakeToggleRequest:
                        case SwitchEventType.MomentarySwitchMakeUpDown:
                            // Do Nothing
                            break;

                    }

                    if (newSwitchState != null)
                    {
                        if (newSwitchState.Value)
                        {
                            _pathListSwitchFunctions.RequestAddPath(Id.Regularity, Id.Regular);
                        }
                        else
                        {
                            _pathListSwitchFunctions.RequestRemovePath(Id.Regularity, Id.Regular);
                        }
                    }
                }
            }

            /// <summary>
            /// Re-sends the LED only when the state actually changes.
            /// </summary>
            public void SetSwitchState(bool switchActive)
            {
                if (switchActive != _active)
                {
                    _active = switchActive;
                    CheckForm();
                }
            }

            private void CheckForm()
            {
                SendToDisplays(_active ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }

    }
}
