/*
 * Models LED-lit selection buttons. Pressing one lights it, darkens the other members of its
 * intercancel set and swaps function groups through its own FunctionGroupSwapper. Each instance
 * registers itself in a static table keyed by its Id hash, and the SELection SHOW and FIRE
 * diagnostic commands search that table. Functions marked default-on are queued until
 * MakeInitialSelections presses them. The intercancel set is the state the members share: the list
 * of functions to darken, and an optional function to select when a lit member that allows
 * switch-off is pressed again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Links selection functions so that selecting one member darkens the LEDs of all the others
    /// through SwitchOffOtherFunctions.
    /// </summary>
    public class GroupSelectionFunctionIntercancelSet
    {
        private GroupSelectionFunction selectOnSwitchOffFunction;
        private readonly List<GroupSelectionFunction> functions = new List<GroupSelectionFunction>();

        /// <summary>
        /// The function that receives a synthetic On press when a lit member with allowSwitchOff is
        /// pressed again. When it is null, that press does nothing.
        /// </summary>
        internal GroupSelectionFunction SelectOnSwitchOffFunction
        {
            get
            {
                return this.selectOnSwitchOffFunction;
            }
            set
            {
                this.selectOnSwitchOffFunction = value;
            }
        }

        public void AddFunction(GroupSelectionFunction groupSelectionFunction)
        {
            this.functions.Add(groupSelectionFunction);
        }

        /// <summary>
        /// Compares by reference, so only the caller itself is skipped. Members that are already
        /// dark return early in SwitchOffLed and send nothing.
        /// </summary>
        public void SwitchOffOtherFunctions(GroupSelectionFunction ignoreSelectionFunction)
        {
            foreach (var groupSelectionFunction in this.functions.Where(function => !ReferenceEquals(function, ignoreSelectionFunction)))
            {
                groupSelectionFunction.SwitchOffLed();
            }
        }
    }

    public class GroupSelectionFunction : AssignerFunction
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GroupSelectionFunction");
        private static readonly LedValueEventArgs ledOffValue = LedValueEventArgs.Off;
        private readonly LedValueEventArgs selectedLedValue;
        private static readonly Dictionary<ulong, GroupSelectionFunction> allFunctions = new Dictionary<ulong, GroupSelectionFunction>();
        // Registry of all created GroupSelectionFunctions

        private static List<GroupSelectionFunction> defaultOnFunctions = new List<GroupSelectionFunction>();
        // Registry of GroupSelectionFunctions created with defaultOn == true

        private readonly FunctionGroupSwapper functionGroupSwapper;
        private readonly GroupSelectionFunctionIntercancelSet intercancelSet;
        private bool isOn;
        // true when the switch is set on. Will only have an effect if this is a member of a GroupSelectionFunctionIntercancelSet

        private readonly bool allowSwitchOff;
        // True if selecting another function in the same GroupSelectionFunctionIntercancelSet will cause this function's LED to switch off.

        static GroupSelectionFunction()
        {
            // Runs once, before the type is first used, so the diagnostic commands exist as soon
            // as any function is created or MakeInitialSelections is called.
            RegisterCommands();
        }

        /// <summary>
        /// Starts with the off LED value and isOn false. The lit value defaults to
        /// LedValueEventArgs.On when none is given.
        /// </summary>
        public GroupSelectionFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
                GroupSelectionFunctionIntercancelSet intercancelSet, LedColourType baseColour = LedColourType.Dark,
                bool defaultOn = false, bool allowSwitchOff = false, LedValueEventArgs selectedLedValue = null)
                : base(name, regularity, regular, index, DisplayAs.Led, ledOffValue, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Unknown, baseColour, true)
        {

            this.AddLegends(legends);

            this.selectedLedValue = selectedLedValue ?? LedValueEventArgs.On;

            this.functionGroupSwapper = new FunctionGroupSwapper();

            this.allowSwitchOff = allowSwitchOff;
            this.isOn = false;


            // With a null set, a press still lights this function and swaps its groups, but
            // nothing else is darkened.
            if (intercancelSet != null)
            {
                this.intercancelSet = intercancelSet;
                intercancelSet.AddFunction(this);
            }

            // Dictionary.Add throws on a repeated key, so two functions whose ids share a HashU64
            // cannot both be created.
            allFunctions.Add(this.Id.HashU64, this);
            // Only queued here; the press happens later in MakeInitialSelections, not at
            // construction.
            if (defaultOn)
            {
                GroupSelectionFunction.defaultOnFunctions.Add(this);
            }
        }

        public GroupSelectionFunction(FunctionId functionId, string[] legends, GroupSelectionFunctionIntercancelSet intercancelSet,
                bool defaultOn = false, bool allowSwitchOff = false)
                : this(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, legends, intercancelSet, LedColourType.Dark, defaultOn, allowSwitchOff, null)
        {
        }

        /// <summary>
        /// Starts empty. Callers add swap points to it, and every press that selects this function
        /// runs it.
        /// </summary>
        public FunctionGroupSwapper FunctionGroupSwapper => this.functionGroupSwapper;

        /// <summary>
        /// Only SwitchedOn and SwitchOpened count as presses. Other switch values are ignored, and
        /// input that is not a switch event is traced as an error.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            switch (e)
            {
                case SwitchValueEventArgs switchValueEventArgs:
                    // A press on a lit function that allows switch-off does not swap again; it
                    // presses the set's fallback instead. Example: A (allowSwitchOff) is lit and F
                    // is the fallback; pressing A sends On to F, so F lights, darkens A through
                    // SwitchOffOtherFunctions and swaps F's groups.
                    if (this.allowSwitchOff && this.isOn && (switchValueEventArgs.SwitchValue == SwitchEventType.SwitchOpened
                            || switchValueEventArgs.SwitchValue == SwitchEventType.SwitchedOn))
                    {
                        this.intercancelSet.SelectOnSwitchOffFunction?.Input(SwitchValueEventArgs.On);
                        break;
                    }

                    if (switchValueEventArgs.SwitchValue == SwitchEventType.SwitchedOn
                            || switchValueEventArgs.SwitchValue == SwitchEventType.SwitchOpened)
                    {
                        // A repeated press on a lit function without allowSwitchOff resends the
                        // lit value and runs the swap again.
                        this.isOn = true;
                        SendToDisplays(this.selectedLedValue);

                        intercancelSet?.SwitchOffOtherFunctions(this);

                        this.functionGroupSwapper.Swap();
                    }

                    break;

                default:
                    GroupSelectionFunction.trace.TraceEvent(TraceEventType.Error, 0, "Ignoring input of type {0}", new object[]
                    {
                        e.GetType()
                    });
                    break;
            }
        }

        /// <summary>
        /// Acts only on a lit function, so darkening a dark one sends no display update. It changes
        /// the LED only; the groups are not swapped back.
        /// </summary>
        public void SwitchOffLed()
        {
            if (!isOn)
            {
                return;
            }

            isOn = false;
            SendToDisplays(ledOffValue);
        }

        /// <summary>
        /// Presses each default-on function in creation order through the normal Input path, then
        /// drops the list, so a second call does nothing. If two default-on functions share an
        /// intercancel set, the one created later ends up lit.
        /// </summary>
        public static void MakeInitialSelections()
        {
            if (defaultOnFunctions != null)
            {
                foreach (var groupSelectionFunction in defaultOnFunctions)
                {
                    groupSelectionFunction.Input(SwitchValueEventArgs.On);
                }
            }

            defaultOnFunctions = null;
        }

        /// <summary>
        /// Adds a SELection level under the group command level, holding SHOW and FIRE. Each takes
        /// a function's name, regularity, regular and index.
        /// </summary>
        private static void RegisterCommands()
        {
            var groupCmdLevel = Singleton<GroupManager>.Instance.GroupCmdLevel;
            var cmdLevel = new CmdLevel("SELection", "GroupSelectionFunction diagnostics");
            cmdLevel.AddCmd(new Cmd("SHOW", "Show info on a GroupSelectionFunction", GroupSelectionFunction.ShowCmd, new MandatoryArgument("name", "The name of the FunctionGroup"), new MandatoryArgument("regularity", "The regularity of the FunctionGroup"), new MandatoryArgument("regular", "The regularity of the FunctionGroup"), new MandatoryArgument("index", "The regularity of the FunctionGroup")));
            cmdLevel.AddCmd(new Cmd("FIRE", "Swap a GroupSelectionFunction's groups as if user has pressed it.", GroupSelectionFunction.FireCmd, new MandatoryArgument("name", "The name of the FunctionGroup"), new MandatoryArgument("regularity", "The regularity of the FunctionGroup"), new MandatoryArgument("regular", "The regularity of the FunctionGroup"), new MandatoryArgument("index", "The regularity of the FunctionGroup")));
            groupCmdLevel.AddCmd(cmdLevel);
        }

        /// <summary>
        /// Returns null silently when any argument is missing or fails to parse. It also returns
        /// null, after printing a console message, when no registered function has the rebuilt id's
        /// hash.
        /// </summary>
        private static GroupSelectionFunction FindFromArguments(UserArgumentValues arguments)
        {
            GroupSelectionFunction result = null;
            if (arguments.GetValueForArgument("name", out string name) && arguments.GetEnumValueForArgument<AssignerRegularity>("regularity", out AssignerRegularity regularity) && arguments.GetInt32ValueForArgument("regular", out int regular) && arguments.GetInt32ValueForArgument("index", out int index))
            {
                FunctionId functionId = new FunctionId(name, regularity, regular, index);
                GroupSelectionFunction groupSelectionFunction;

                if (GroupSelectionFunction.allFunctions.TryGetValue(functionId.HashU64, out groupSelectionFunction))
                {
                    result = groupSelectionFunction;
                }
                else
                {
                    Console.WriteLine("Failed to find GroupSelectionFunction {0}", functionId);
                }
            }
            return result;
        }

        private static void ShowCmd(UserArgumentValues arguments)
        {
            GroupSelectionFunction groupSelectionFunction = GroupSelectionFunction.FindFromArguments(arguments);
            if (groupSelectionFunction != null)
            {
                Console.WriteLine("GroupSelectionFunction {0} contains swapper:", groupSelectionFunction.Id);
                groupSelectionFunction.FunctionGroupSwapper.ShowSwapInfo();
            }
        }

        /// <summary>
        /// Goes through Input exactly as a press does, so on a lit function with allowSwitchOff it
        /// selects the set's fallback instead of swapping.
        /// </summary>
        private static void FireCmd(UserArgumentValues arguments)
        {
            GroupSelectionFunction groupSelectionFunction = GroupSelectionFunction.FindFromArguments(arguments);
            if (groupSelectionFunction != null)
            {
                Console.WriteLine("GroupSelectionFunction {0} being applied.", groupSelectionFunction.Id);
                groupSelectionFunction.Input(SwitchValueEventArgs.On);
            }
        }
    }
}
