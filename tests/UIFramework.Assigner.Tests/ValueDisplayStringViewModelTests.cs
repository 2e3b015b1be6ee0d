using System;
using System.Collections.Concurrent;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace UIFramework.Assigner.Tests
{
    /// <summary>
    /// The edit text view model joined to a name function in this process. The WPF application (the stand-in) is made
    /// on the test's thread, which assigns the control, so the prepare the control receives is applied at once.
    /// </summary>
    public class ValueDisplayStringViewModelTests
    {
        private sealed class TestAssigner : LocalAssigner
        {
            private TestAssigner() : base(64, 64) { }

            public static readonly TestAssigner Instance = new TestAssigner();
        }

        private sealed class NoSurface : IProvidesSurfaceId
        {
            public event EventHandler SurfaceIdChanged { add { } remove { } }

            public SurfaceId? GetSurfaceId() => null;
        }

        /// <summary>A name the user edits in place; it keeps what the controls send it.</summary>
        private sealed class NameFunction : AssignerFunction
        {
            public readonly BlockingCollection<ValueEventArgs> Inputs = new BlockingCollection<ValueEventArgs>();

            public NameFunction() : base("Name", AssignerRegularity.Global, 0, 0, DisplayAs.NameEditable) { }

            protected override void Input(ValueEventArgs e) => Inputs.Add(e);
        }

        [Fact]
        public void ResetTextOnANameEditableControlAsksForTheDefaultName()
        {
            GC.KeepAlive(TestAssigner.Instance);
            Assert.NotNull(Dispatcher.CurrentDispatcher);
            new System.Windows.Application();
            AssignerControlViewModel.SetSurfaceIdProvider(new NoSurface());
            var function = new NameFunction();
            var text = new ValueDisplayStringViewModel();
            text.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.Global }, "NameText");
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(text.ControlId, AssignerControlLocation.Local, "Name", AssignerRegularity.Global, 0);
            Assert.Equal(DisplayAs.NameEditable, text.DisplayAs);

            text.ResetText.Execute(null);

            Assert.True(function.Inputs.TryTake(out ValueEventArgs sent, TimeSpan.FromSeconds(10)));
            var name = Assert.IsType<LongNameSetValueEventArgs>(sent);
            Assert.Equal(NameEditStatus.NoValue, name.EditStatus);
            Assert.Equal(string.Empty, name.LongName);
        }
    }
}
