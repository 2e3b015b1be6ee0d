using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AccessControl;
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.AccessControl.ViewModel;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace AccessControl.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(256, 256) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>
    /// A server's function: it shows its value to every control assigned to it and keeps what the controls send it.
    /// The server that holds the console's access levels is not in the tree; this stands in for its functions.
    /// </summary>
    internal sealed class ServerFunction : AssignerFunction
    {
        public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

        public ServerFunction(string name, AssignerRegularity regularity, int regular, ValueEventArgs initialValue = null)
            : base(name, regularity, regular, 0, DisplayAs.DisplayAsUnknown, initialValue) { }

        /// <summary>The server takes what a control sends as its new value and shows it to all its controls.</summary>
        protected override void Input(ValueEventArgs e)
        {
            lock (Inputs)
                Inputs.Add(e);
            SendToDisplays(e);
        }

        public T LastInput<T>() where T : ValueEventArgs
        {
            lock (Inputs)
                return Inputs.OfType<T>().LastOrDefault();
        }
    }

    /// <summary>A console with no control surface: no surface id.</summary>
    internal sealed class NoSurface : IProvidesSurfaceId
    {
        public event EventHandler SurfaceIdChanged { add { } remove { } }

        public SurfaceId? GetSurfaceId() => null;
    }

    /// <summary>
    /// One console menu program, as its start joins it: the assigner, the WPF application (made on a thread of its own;
    /// Mono's dispatcher cannot queue work, so what view models hand to it never runs), the app network mode viewer,
    /// the access control client's and set-up screen's groups, the client and the set-up screen's view model loaded
    /// and assigned. The program runs as a local client with index 1, so both reach the server's current level
    /// function of that index.
    /// </summary>
    internal static class TestConsole
    {
        public static readonly ServerFunction AppMode;
        public static readonly ServerFunction LocalLevel;
        public static readonly ServerFunction RemoteLevel;
        public static readonly AccessControlViewModel Setup;

        static TestConsole()
        {
            Assert.NotNull(TestAssigner.Instance);
            var ui = new Thread(() => new System.Windows.Application());
            ui.Start();
            ui.Join();

            AppMode = new ServerFunction("AppNetworkMode", AssignerRegularity.SystemStart, 0,
                new AppNetworkModeValueEventArgs { Mode = AppNetworkMode.Local, ConnectionIndex = 1 });
            new AppNetworkModeSettingsViewer(AssignerFunctionLocation.Local);
            LocalLevel = new ServerFunction("CurrentAccessLevel", AssignerRegularity.LocalClient, 1);
            RemoteLevel = new ServerFunction("CurrentAccessLevel", AssignerRegularity.RemoteClient, 2);

            new AccessControlClientGroup().BuildGroups();
            new AccessControlSetupGroup().BuildGroups();
            AccessControlClient.TheInstance.Load();
            AccessControlClient.TheInstance.MakeInitialAssignments();

            AssignerControlViewModel.SetSurfaceIdProvider(new NoSurface());
            Setup = new AccessControlViewModel();
            Setup.LoadInScope(new AssignerScope { Regularity = AssignerRegularity.Global });
            Setup.MakeInitialAssignments();
        }

        public static void Start() { }

        public static AccessControlLevelValues Level(string name, params AccessControlledFeature[] allowed) =>
            Level(Guid.NewGuid(), name, "", allowed);

        public static AccessControlLevelValues Level(Guid id, string name, string password, params AccessControlledFeature[] allowed)
        {
            var features = new Dictionary<AccessControlledFeature, bool>();
            foreach (AccessControlledFeature feature in Enum.GetValues(typeof(AccessControlledFeature)))
                features[feature] = Array.IndexOf(allowed, feature) >= 0;
            return new AccessControlLevelValues(id, name, password, password != "", features);
        }

        /// <summary>Whether the client allows exactly the features of the level.</summary>
        public static bool ClientFollows(AccessControlLevelValues level) =>
            Enum.GetValues(typeof(AccessControlledFeature)).Cast<AccessControlledFeature>()
                .All(f => AccessControlClient.TheInstance.IsFeatureAllowed(f) == level.IsFeatureEnabled(f));

        public static bool ClientAllowsEverything() =>
            Enum.GetValues(typeof(AccessControlledFeature)).Cast<AccessControlledFeature>()
                .All(f => AccessControlClient.TheInstance.IsFeatureAllowed(f));

        /// <summary>Waits up to thirty seconds for the condition.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
