using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace DraneNo.IODevice.ViewModels.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }
        public static readonly TestAssigner Instance = new TestAssigner();

        /// <summary>A control's join to a function ends here, after the function has prepared it.</summary>
        protected override void AssignByIdOrByReference(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId,
            AssignerFunctionLocation functionLocation, AssignableControl control = null, AssignableFunction assignableFunction = null)
        {
            base.AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation, control, assignableFunction);
            ((assignableFunction ?? ((IAssignerInternals)this).FindFunctionLocally(functionId)) as IEndsJoins)?.JoinEnded();
        }
    }

    /// <summary>A function the test assigner tells when a control's join to it has ended.</summary>
    internal interface IEndsJoins { void JoinEnded(); }

    /// <summary>
    /// Stands in for a function of the audio server's Dante devices host: a value it shows on its controls, and what
    /// its controls send it, kept.
    /// </summary>
    internal sealed class ServerFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();
        private int joined, joinsEnded;

        public ServerFunction(string name, int regular, int index = 0, OutputValidity outputValid = OutputValidity.Valid)
            : this(new FunctionId(name, AssignerRegularity.DanteDevices, regular, index), outputValid) { }

        public ServerFunction(FunctionId id, OutputValidity outputValid = OutputValidity.Valid) : base(id, DisplayAs.TextBox, outputValid: outputValid) { }

        /// <summary>Whether a control has been assigned to it.</summary>
        public bool Joined => Volatile.Read(ref joined) > 0;

        /// <summary>
        /// The controls whose join the assigner has ended. A control is in the function's list before it is prepared
        /// (on the assigner groups' thread), so a value sent between the two can be lost under Mono (see TestMenu).
        /// </summary>
        public int JoinsEnded => Volatile.Read(ref joinsEnded);

        public void JoinEnded() => Interlocked.Increment(ref joinsEnded);

        public ValueEventArgs[] Received { get { lock (received) return received.ToArray(); } }

        protected override void ControlAdded() => Interlocked.Increment(ref joined);

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    /// <summary>A menu with no control surface: no surface id.</summary>
    internal sealed class NoSurface : IProvidesSurfaceId
    {
        public event EventHandler SurfaceIdChanged { add { } remove { } }

        public SurfaceId? GetSurfaceId() => null;
    }

    /// <summary>
    /// A menu program as its start joins it: the assigner and the WPF application, whose dispatcher runs on a thread
    /// of its own. Mono's dispatcher runs what is queued with BeginInvoke(priority, delegate) but cannot queue a
    /// delegate with arguments, as the view models' controls do with what reaches them on another thread; so what
    /// they are to show is sent from the dispatcher's thread, where they take it at once.
    /// </summary>
    internal static class TestMenu
    {
        public static readonly Dispatcher Ui;

        static TestMenu()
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
        }

        public static void Start() { }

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
