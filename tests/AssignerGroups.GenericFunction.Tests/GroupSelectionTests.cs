using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace AssignerGroups.GenericFunction.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingFunction : AssignerFunction
    {
        public int Inputs;

        public RecordingFunction(string name) : base(name, AssignerRegularity.Global, 0, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e)
        {
            Interlocked.Increment(ref Inputs);
        }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public RecordingControl(string name) : base(name, AssignerRegularity.Global, 0, 0) { }
    }

    public enum Mode { First, Second }

    public class GroupSelectionTests
    {
        static GroupSelectionTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
        }

        /// <summary>Whether a press on the control reaches the function within the time (groups are put on controls on another thread).</summary>
        private static bool Eventually(RecordingControl control, RecordingFunction function, double seconds = 5)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            do
            {
                Interlocked.Exchange(ref function.Inputs, 0);
                control.Send(SwitchValueEventArgs.Press);
                if (Volatile.Read(ref function.Inputs) > 0)
                    return true;
                Thread.Sleep(20);
            } while (DateTime.UtcNow < deadline);
            return false;
        }

        private static (FunctionGroup, RecordingFunction) Functions(string name)
        {
            var group = new FunctionGroup(name, AssignerRegularity.Global, 0, 0);
            var function = new RecordingFunction(name + "0");
            group.AddFunction(function.Id);
            return (group, function);
        }

        [Fact]
        public void TheSelectedValuePutsItsGroupOnTheSwapPointFromTheFirstSelectionOn()
        {
            var panel = new ControlGroup("SelPanel", AssignerRegularity.Global, 0, 0);
            var keys = new ControlGroup("SelKeys", AssignerRegularity.Global, 0, 0);
            var key = new RecordingControl("SelKey");
            keys.AddControl(key.Id);
            panel.AddControlGroup(keys.Id);
            var page = new FunctionGroup("SelPage", AssignerRegularity.Global, 0, 0);
            var (first, firstFunction) = Functions("SelFirst");
            var (second, secondFunction) = Functions("SelSecond");
            page.AddFunctionGroup(first.Id, "Keys");

            var selection = new GroupSelectionEnumGenericFunction<Mode>("SelMode", AssignerRegularity.Global, 0, 0, new[] { "Mode" },
                Mode.Second, "SelPage", "Keys", new[] { new FunctionGroupSpecifier(AssignerRegularity.Global, 0, 0) },
                new[] { Mode.First, Mode.Second }, new[] { "SelFirst", "SelSecond" }, new FunctionGroupSpecifier[] { null, null });
            Singleton<GroupManager>.Instance.Assign(panel, page);
            Assert.True(Eventually(key, firstFunction));

            // The start-up pass applies the initial value, Second.
            GroupSelectionEnumGenericFunctionCollection.MakeInitialSelections();
            Assert.True(Eventually(key, secondFunction));

            selection.SetValue(new EnumValueEventArgs<Mode>(Mode.First));
            Assert.True(Eventually(key, firstFunction));
        }
    }
}
