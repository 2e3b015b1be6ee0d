/*
 * Defines two immutable generic pairs with value equality, an attribute that keeps nothing from
 * its argument, and three GroupBuilder subclasses that describe assigner control groups and
 * function groups. Each builder overrides BuildControlGroups and BuildFunctionGroups. These build
 * ControlGroup and FunctionGroup objects from fixed ids, names and locations through chained Add
 * calls. Within a builder the control side and the function side mirror each other in names,
 * counts and order. The builders keep no instance state, and their ids are static readonly fields
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace BroadcastMainScreen.AssignerConfig
{
    /// <summary>
    /// Immutable pair of an output and a leg count. Equality, hash code and text all come from both
    /// components, and the generic parameters put no limit on what either value holds.
    /// </summary>
    internal sealed class OutputNumLegsPair<T0, T1>
    {
        /// <summary>
        /// Hidden from debugger views so the Output and NumLegs properties show the values once
        /// instead of twice.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 output;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 numLegs;

        [System.Diagnostics.DebuggerHidden]
        public OutputNumLegsPair(T0 output, T1 numLegs)
        {
            this.output = output;
            this.numLegs = numLegs;
        }

        public T0 Output
        {
            get
            {
                return output;
            }
        }

        public T1 NumLegs
        {
            get
            {
                return numLegs;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as cast yields null for any other type, including a pair with different type
            // arguments, so those compare unequal instead of throwing.
            var other = value as OutputNumLegsPair<T0, T1>;
            // The default comparers treat two null components as equal and otherwise use the
            // component type's own Equals, so the result depends on how T0 and T1 define equality.
            return other != null &&
                   global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(output, other.output) &&
                   global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(numLegs, other.numLegs);
        }
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes the two component hashes by multiply-and-add in unchecked arithmetic, so
            // overflow wraps instead of throwing even in a checked build. Default comparers hash
            // null as zero, and equal pairs always hash alike because both use the same two
            // fields.
            return (unchecked((1986164132 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(output)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(numLegs));
        }
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces escape to literal braces in the formatted text.
            string format = "{{ Output = {0}, NumLegs = {1} }}";
            object[] args = new object[2];
            T0 first = output;
            // A null component becomes a null argument, which string.Format renders as empty:
            // output 3 with null legs gives "{ Output = 3, NumLegs =  }".
            args[0] = (object)first != null ? first.ToString() : null;
            T1 second = numLegs;
            args[1] = (object)second != null ? second.ToString() : null;
            return string.Format((global::System.IFormatProvider)null, format, args);
        }
    }
}


namespace BroadcastMainScreen.AssignerConfig
{
    internal class AssemblyInfoAttribute : System.Attribute
    {

        /// <summary>
        /// The string argument is not stored, so the attribute carries nothing but its presence.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

namespace BroadcastMainScreen.AssignerConfig
{
    /// <summary>
    /// Immutable name and legends pair that follows the same equality, hashing and text rules as
    /// OutputNumLegsPair.
    /// </summary>
    internal sealed class NameLegendsPair<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 name;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 legends;

        [System.Diagnostics.DebuggerHidden]
        public NameLegendsPair(T0 name, T1 legends)
        {
            this.name = name;
            this.legends = legends;
        }

        public T0 Name
        {
            get
            {
                return name;
            }
        }

        public T1 Legends
        {
            get
            {
                return legends;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // Instances with other type arguments fail the cast and are unequal.
            var other = value as NameLegendsPair<T0, T1>;
            return other != null &&
                   global::System.Collections.Generic.EqualityComparer<T0>.Default.Equals(name, other.name) &&
                   global::System.Collections.Generic.EqualityComparer<T1>.Default.Equals(legends, other.legends);
        }
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same wrapping multiply-and-add scheme as OutputNumLegsPair, started from a different
            // seed constant.
            return (unchecked((632534037 * -1521134295) + global::System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(name)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(legends));
        }
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            string format = "{{ Name = {0}, Legends = {1} }}";
            object[] args = new object[2];
            T0 first = name;
            // As in the other pair, a null name or legends value prints as empty text rather than
            // throwing.
            args[0] = (object)first != null ? first.ToString() : null;
            T1 second = legends;
            args[1] = (object)second != null ? second.ToString() : null;
            return string.Format((global::System.IFormatProvider)null, format, args);
        }
    }
}


namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Builds one control group on the mix control surface and one function group whose functions
    /// all run on the remote server, covering the same automation actions.
    /// </summary>
    public class DynamicAutomationGroups : GroupBuilder
    {
        public const string PopoutControlGroupName = "DynAutoPopoutControls";
        public const string PopoutFunctionGroupName = "DynAutoPopoutFunctions";
        

        /// <summary>
        /// The control group id uses Spec regularity while the function group id below uses
        /// PersistNode. Both use regular 0 and index 0.
        /// </summary>
        public static readonly ControlGroupId PopoutControlGroupId = new ControlGroupId(PopoutControlGroupName, AssignerRegularity.Spec, 0, 0);
        public static readonly FunctionGroupId PopoutFunctionGroupId = new FunctionGroupId(PopoutFunctionGroupName, AssignerRegularity.PersistNode, 0, 0);

        protected override void BuildControlGroups()
        {
            this.BuildPopoutControlGroup();
        }

        protected override void BuildFunctionGroups()
        {
            this.BuildPopoutFunctionGroup();
        }

        private void BuildPopoutControlGroup()
        {
            
            // The group lives on the mix control surface, unlike the functions it corresponds to.
            ControlGroup controlGroup = new ControlGroup(PopoutControlGroupId, AssignerControlLocation.MixControlSurface);

            // Each AddControl returns the group, so the chain adds 28 controls. Their order and
            // count match the 28 functions in BuildPopoutFunctionGroup: DynAuto.AutoEnable is
            // second like AutomationEnable, and DynAuto.Revert is sixth like LoadRevertMixPass.
            // Keep both lists aligned when editing either.
            controlGroup.AddControl("DynAuto.StoreMix").AddControl("DynAuto.AutoEnable").AddControl("DynAuto.StoreMixAs")
                .AddControl("DynAuto.NewMix").AddControl("DynAuto.GlideFrames").AddControl("DynAuto.Revert")
                .AddControl("DynAuto.AutoGlide").AddControl("DynAuto.SceneRecallGlobalWrite").AddControl("DynAuto.AllReplay")
                .AddControl("DynAuto.Discard").AddControl("DynAuto.SectionFillSet").AddControl("DynAuto.SectionFillClear").AddControl("DynAuto.WriteOnTouch")
                .AddControl("DynAuto.InputAutoMode").AddControl("DynAuto.EqAutoMode").AddControl("DynAuto.DelayAutoMode").AddControl("DynAuto.DynAutoMode").AddControl("DynAuto.AuxAutoMode")
                .AddControl("DynAuto.PanAutoMode").AddControl("DynAuto.BusAutoMode").AddControl("DynAuto.FaderAutoMode")
                .AddControl("DynAuto.Prev").AddControl("DynAuto.Next").AddControl("DynAuto.NudgeDown").AddControl("DynAuto.NudgeUp").AddControl("DynAuto.Rtz").AddControl("DynAuto.Stop").AddControl("DynAuto.Play");


        }

        private void BuildPopoutFunctionGroup()
        {
            FunctionGroup functionGroup = new FunctionGroup(PopoutFunctionGroupId);

                // Every function passes null for the three middle arguments and RemoteServer as
                // its location.
                functionGroup.AddFunction("StoreMix", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationEnable", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("StoreMixAs", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationNewMix", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutoglideGlideTime", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("LoadRevertMixPass", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutoglideEnabled", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("SceneRecallGlobalWrite", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AllReplay", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Discard", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("SetSectionStart", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("ClearSectionStart", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("WriteOnTouch", null, null, null, AssignerFunctionLocation.RemoteServer)

                    .AddFunction("AutomationModeInput", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeEQ", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeDelay", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeDynamics", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeAux", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModePan", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeBus", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("AutomationModeFader", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Prev", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Next", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("NudgeDown", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("NudgeUp", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Rtz", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Stop", null, null, null, AssignerFunctionLocation.RemoteServer)
                    .AddFunction("Play", null, null, null, AssignerFunctionLocation.RemoteServer);

        }
    }
}

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Gives each channel view control location its own control group with a Section swap point. It
    /// also builds function groups that select a named section into a bay.
    /// </summary>
    public class SelectChannelViewGroup : GroupBuilder
    {
        /// <summary>
        /// The trailing dot lets a location name be appended to form a dotted group name.
        /// </summary>
        public static readonly string SelectChannelViewSectionIntoBayCtrlGrpNamePrefix = "SelectChannelViewSectionIntoBay.";
        public static readonly FunctionGroupId SelectChannelViewSectionIntoBayFnGrpId = new FunctionGroupId("SelectChannelViewSectionIntoBay", AssignerRegularity.Spec, 0, 0);
        /// <summary>
        /// Suffix of each nested control group name, and the swap point name under which the root
        /// function group holds its no-function group.
        /// </summary>
        public static readonly string SelectChannelViewSectionIntoBaySwapPoint = "Section";

        protected override void BuildControlGroups()
        {
            this.BuildSectionControlGroups();
        }

        protected override void BuildFunctionGroups()
        {
            this.BuildSectionFunctionGroups();
        }

        private void BuildSectionControlGroups()
        {
            // One control group is built per location the helper returns. If it returns none, no
            // control groups are built.
            foreach (AssignerControlLocation control in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                // For a location named X this yields "SelectChannelViewSectionIntoBay.X", and the
                // nested group below becomes "SelectChannelViewSectionIntoBay.X.Section".
                var groupId = new ControlGroupId(SelectChannelViewSectionIntoBayCtrlGrpNamePrefix + control.ToString(), AssignerRegularity.Spec, 0, 0);
                // The nested group copies the outer id's regularity, regular and index. Its single
                // control is bound to the current location, so every location gets a separate
                // SelectChannelViewSectionIntoBay control.
                new ControlGroup(groupId, AssignerControlLocation.MixControlSurface).AddControlGroup(
                    new ControlGroup(groupId.Name + "." + SelectChannelViewSectionIntoBaySwapPoint, groupId.Regularity, groupId.Regular, groupId.Index,
                    AssignerControlLocation.MixControlSurface).AddControl(
                    new ControlId("SelectChannelViewSectionIntoBay", AssignerRegularity.Spec, 0, 0), control));
            }
        }

        private void BuildSectionFunctionGroups()
        {
            // The root function group holds GetNoFunctionGroup(1) under the Section swap point
            // name that ends each nested control group name.
            new FunctionGroup(SelectChannelViewSectionIntoBayFnGrpId).AddFunctionGroup(GetNoFunctionGroup(1), SelectChannelViewSectionIntoBaySwapPoint);
            // Thirteen section names, each producing one function group below.
            foreach (var section in new[] { "EQ", "Panner", "Dynamics1", "Dynamics2", "Input", "Insert", "Fader", "Delay", "Aux", "MixMinus", "TrackBus", "Stem", "Master" })
            {
                // For "EQ" this builds group "SelectChannelViewSectionIntoBay.EQ", which copies
                // the root id's regularity, regular and index and holds function "Bay.SelectEQ" on
                // the mix control surface. These groups are not added to the root group here.
                new FunctionGroup(SelectChannelViewSectionIntoBayFnGrpId.Name + "." + section, SelectChannelViewSectionIntoBayFnGrpId.Regularity, SelectChannelViewSectionIntoBayFnGrpId.Regular, SelectChannelViewSectionIntoBayFnGrpId.Index).AddFunction("Bay.Select" + section, AssignerRegularity.Spec, 0, 0, AssignerFunctionLocation.MixControlSurface);
            }
        }
    }
}


namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Describes the setup menu file browser as one root control group and one root function group.
    /// Each root wraps a single child of four entries.
    /// </summary>
    public class SetupFileBrowserGroups : GroupBuilder
    {
        public static readonly ControlGroupId RootControlGroupId = new ControlGroupId("FileBrowserControls", AssignerRegularity.Spec, 0, 0);
        public static readonly FunctionGroupId RootFunctionGroupId = new FunctionGroupId("FileBrowserFunctions", AssignerRegularity.Spec, 0, 0);

        protected override void BuildControlGroups()
        {
            // The child group holds four controls whose order matches the four functions in
            // BuildFunctionGroups: showfiles, presets, offline config and drive space.
            new ControlGroup(RootControlGroupId, AssignerControlLocation.MixControlSurface).AddControlGroup(
                new ControlGroup("SetupMenuBrowserControls", AssignerRegularity.Spec, 0, 0, AssignerControlLocation.MixControlSurface)
                .AddControl("ShowfilesSetupControl").AddControl("PresetsSetupControl").AddControl("System.OfflineConfigSetupControl").AddControl("DrivespaceControl"));
        }

        protected override void BuildFunctionGroups()
        {
            // Adds a child of four PersistNode functions on the remote server, with names kept
            // exactly as written, spaces included. Null is passed where SelectChannelViewGroup
            // passes a swap point name.
            new FunctionGroup(RootFunctionGroupId).AddFunctionGroup(new FunctionGroup("SetupMenuBrowserFunctions", AssignerRegularity.Spec, 0, 0).AddFunction("ShowfilesNavigator", AssignerRegularity.PersistNode, 0, 0, AssignerFunctionLocation.RemoteServer).AddFunction("Setup Menu Presets Navigator", AssignerRegularity.PersistNode, 0, 0, AssignerFunctionLocation.RemoteServer).AddFunction("OfflineConfigBrowser", AssignerRegularity.PersistNode, 0, 0, AssignerFunctionLocation.RemoteServer).AddFunction("System Drive Space", AssignerRegularity.PersistNode, 0, 0, AssignerFunctionLocation.RemoteServer), null);
        }
    }
}
