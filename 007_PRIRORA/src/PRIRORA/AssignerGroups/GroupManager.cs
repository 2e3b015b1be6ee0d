using System;
using System.Collections.Generic;
using System.Diagnostics;
using AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Registry of every ControlGroup and FunctionGroup by id. Assigning a FunctionGroup to a
    /// ControlGroup binds the two, and the group content assigner then puts the group's functions
    /// on the group's controls; assigning no functions puts "No Function" on them instead.
    /// </summary>
    public class GroupManager : Singleton<GroupManager>
    {
        /// <summary>Guards the content of every group and the bindings between them.</summary>
        public static readonly object GroupContentLock = new object();

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("GroupManager");

        private readonly Dictionary<ControlGroupId, ControlGroup> controlGroups = new Dictionary<ControlGroupId, ControlGroup>();
        private readonly Dictionary<FunctionGroupId, FunctionGroup> functionGroups = new Dictionary<FunctionGroupId, FunctionGroup>();

        protected GroupManager()
        {
            GroupCmdLevel = Interp.Instance.FindOrAddLevel("GRoups", "Assigner group diagnostics");
            GroupCmdLevel.AddCmd(new Cmd("CGroup", "Show info on a ControlGroup", ShowControlGroupCmd, GroupIdArguments()));
            GroupCmdLevel.AddCmd(new Cmd("FGroup", "Show info on a FunctionGroup", ShowFunctionGroupCmd, GroupIdArguments()));
        }

        public CmdLevel GroupCmdLevel { get; }

        internal GroupContentAssigner GroupContentAssigner { get; } = new GroupContentAssigner();

        public void AddControlGroup(ControlGroup controlGroup)
        {
            lock (GroupContentLock)
            {
                if (controlGroups.ContainsKey(controlGroup.Id))
                    trace.TraceEvent(TraceEventType.Error, 0, "ControlGroup {0} already exists", controlGroup.Id);
                else
                    controlGroups.Add(controlGroup.Id, controlGroup);
            }
        }

        public void AddFunctionGroup(FunctionGroup functionGroup)
        {
            lock (GroupContentLock)
            {
                if (functionGroups.ContainsKey(functionGroup.Id))
                    trace.TraceEvent(TraceEventType.Error, 0, "FunctionGroup {0} already exists", functionGroup.Id);
                else
                    functionGroups.Add(functionGroup.Id, functionGroup);
            }
        }

        public ControlGroup FindControlGroup(ControlGroupId controlGroupId)
        {
            lock (GroupContentLock)
            {
                controlGroups.TryGetValue(controlGroupId, out var controlGroup);
                return controlGroup;
            }
        }

        public FunctionGroup FindFunctionGroup(FunctionGroupId functionGroupId)
        {
            lock (GroupContentLock)
            {
                functionGroups.TryGetValue(functionGroupId, out var functionGroup);
                return functionGroup;
            }
        }

        public IReadOnlyDictionary<ControlGroupId, ControlGroup> GetControlGroupDictionary()
        {
            lock (GroupContentLock)
            {
                return new Dictionary<ControlGroupId, ControlGroup>(controlGroups);
            }
        }

        public IReadOnlyDictionary<FunctionGroupId, FunctionGroup> GetFunctionGroupDictionary()
        {
            lock (GroupContentLock)
            {
                return new Dictionary<FunctionGroupId, FunctionGroup>(functionGroups);
            }
        }

        public void Assign(ControlGroupId controlGroupId, FunctionGroupId functionGroupId)
        {
            var controlGroup = FindControlGroup(controlGroupId);
            var functionGroup = FindFunctionGroup(functionGroupId);
            if (controlGroup == null || functionGroup == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot assign {0} to {1}: {2} not found", functionGroupId, controlGroupId, controlGroup == null ? "ControlGroup" : "FunctionGroup");
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        public void Assign(ControlGroup controlGroup, FunctionGroup functionGroup)
        {
            if (controlGroup == null || functionGroup == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot assign {0} to {1}", functionGroup, controlGroup);
                return;
            }
            lock (GroupContentLock)
            {
                controlGroup.InsertEditor(functionGroup);
            }
        }

        /// <summary>A control group to the function group of an id (the graphics assigner's, 092, group assigners).</summary>
        public void Assign(ControlGroup controlGroup, FunctionGroupId functionGroupId)
        {
            var functionGroup = FindFunctionGroup(functionGroupId);
            if (functionGroup == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot assign {0} to {1}: FunctionGroup not found", functionGroupId, controlGroup);
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        /// <summary>The control group of an id to a function group (the graphics assigner's, 092, group assigners).</summary>
        public void Assign(ControlGroupId controlGroupId, FunctionGroup functionGroup)
        {
            var controlGroup = FindControlGroup(controlGroupId);
            if (controlGroup == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot assign {0} to {1}: ControlGroup not found", functionGroup, controlGroupId);
                return;
            }
            Assign(controlGroup, functionGroup);
        }

        public void AssignNoFunctions(ControlGroupId controlGroupId)
        {
            var controlGroup = FindControlGroup(controlGroupId);
            if (controlGroup == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Cannot assign no functions: ControlGroup {0} not found", controlGroupId);
                return;
            }
            AssignNoFunctions(controlGroup);
        }

        public void AssignNoFunctions(ControlGroup controlGroup)
        {
            lock (GroupContentLock)
            {
                controlGroup.ExitEmulator();
            }
        }

        private static Argument[] GroupIdArguments()
        {
            return new Argument[] { new MandatoryArgument("name", "The name of the group"), new MandatoryArgument("regularity", "The regularity of the group"), new MandatoryArgument("regular", "The regular of the group"), new MandatoryArgument("index", "The index of the group") };
        }

        private static bool ParseGroupId(UserArgumentValues arguments, out string name, out AssignerRegularity regularity, out int regular, out int index)
        {
            regularity = default;
            regular = index = 0;
            return arguments.GetValueForArgument("name", out name) && arguments.GetEnumValueForArgument("regularity", out regularity) && arguments.GetInt32ValueForArgument("regular", out regular) && arguments.GetInt32ValueForArgument("index", out index);
        }

        private void ShowControlGroupCmd(UserArgumentValues arguments)
        {
            if (!ParseGroupId(arguments, out var name, out var regularity, out var regular, out var index))
                return;
            var controlGroup = FindControlGroup(new ControlGroupId(name, regularity, regular, index));
            if (controlGroup == null)
            {
                Console.WriteLine("Failed to find ControlGroup {0} {1} {2} {3}", name, regularity, regular, index);
                return;
            }
            controlGroup.EditXmlFile();
            controlGroup.DisposeTemplate();
        }

        private void ShowFunctionGroupCmd(UserArgumentValues arguments)
        {
            if (!ParseGroupId(arguments, out var name, out var regularity, out var regular, out var index))
                return;
            var functionGroup = FindFunctionGroup(new FunctionGroupId(name, regularity, regular, index));
            if (functionGroup == null)
            {
                Console.WriteLine("Failed to find FunctionGroup {0} {1} {2} {3}", name, regularity, regular, index);
                return;
            }
            functionGroup.ShowInfo();
            functionGroup.ShowControlGroups();
            functionGroup.FunctionIdShow();
            functionGroup.ShowSwapPoints();
        }
    }
}
