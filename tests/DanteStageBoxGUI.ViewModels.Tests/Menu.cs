using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DanteStageBoxGUI.ViewModels.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }
        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>
    /// Stands in for a function of the audio server's Dante devices host (179 over a device's driver, 057 for a stage
    /// box): a value it shows on its controls, and what its controls send it, kept.
    /// </summary>
    internal sealed class ServerFunction : AssignerFunction
    {
        private int joined;
        public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

        public ServerFunction(string name, int regular, int index = 0, OutputValidity outputValid = OutputValidity.Valid)
            : this(new FunctionId(name, AssignerRegularity.DanteDevices, regular, index), outputValid) { }

        public ServerFunction(FunctionId id, OutputValidity outputValid = OutputValidity.Valid) : base(id, DisplayAs.TextBox, outputValid: outputValid) { }

        /// <summary>Whether a control has been assigned to it.</summary>
        public bool Joined => Volatile.Read(ref joined) > 0;

        protected override void ControlAdded() => Interlocked.Increment(ref joined);

        protected override void Input(ValueEventArgs e) { lock (Inputs) Inputs.Add(e); }
    }

    /// <summary>A menu with no control surface: no surface id.</summary>
    internal sealed class NoSurface : IProvidesSurfaceId
    {
        public event EventHandler SurfaceIdChanged { add { } remove { } }

        public SurfaceId? GetSurfaceId() => null;
    }

    /// <summary>
    /// The setup menu as its start joins it: the assigner and the WPF application, whose dispatcher runs on a thread of
    /// its own, and the monitor of the server's Dante devices. Mono's dispatcher cannot queue a delegate with
    /// arguments, as the view models' controls do with what reaches them on another thread, so what they are to show
    /// is sent from the dispatcher's thread, where they take it at once.
    /// </summary>
    internal static class Menu
    {
        private static readonly Dispatcher Ui;
        private static readonly ServerFunction Allocations;
        private static readonly List<int> Allocated = new List<int>();

        static Menu()
        {
            Assert.NotNull(TestAssigner.Instance);
            Dispatcher ui = null;
            var ready = new ManualResetEventSlim();
            new Thread(() =>
            {
                new System.Windows.Application();
                ui = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            ready.Wait();
            Ui = ui;
            AssignerControlViewModel.SetSurfaceIdProvider(new NoSurface());
            Allocations = new ServerFunction(new FunctionId("DanteDevices", AssignerRegularity.IntegerList));
            new RemoteDeviceClassificationMonitor();
        }

        public static void Start() { }

        /// <summary>
        /// The server allocates device index <paramref name="index"/> to a device of the classification given: the
        /// view model its handler builds, once the registry lists it.
        /// </summary>
        public static T Device<T>(int index, string classification) where T : DanteDeviceViewModel
        {
            var classified = new ServerFunction("DeviceClassification", index + 1);
            lock (Allocated) Allocated.Add(index);
            Allocations.SendToDisplays(new IntListValueEventArgs(Allocated.ToList()));
            classified.SendToDisplays(new ClassificationsValueEventArgs(new Classification(classification, false)));
            T device = null;
            Assert.True(Eventually(() => (device = DanteDevicesRegistryViewModel.Instance.All.OfType<T>().FirstOrDefault(d => d.Index == index)) != null));
            return device;
        }

        /// <summary>Runs the action on the dispatcher's thread and waits for it (Mono's Dispatcher.Invoke never returns).</summary>
        public static void OnUi(Action action)
        {
            var done = new ManualResetEventSlim();
            Exception failure = null;
            Ui.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
                finally { done.Set(); }
            }));
            Assert.True(done.Wait(30000));
            if (failure != null)
                throw new Exception("On the dispatcher's thread", failure);
        }

        /// <summary>Waits up to thirty seconds for the condition, letting the dispatcher's queue run first.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                OnUi(() => { });
                if (condition())
                    return true;
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(20);
            }
        }
    }
}
