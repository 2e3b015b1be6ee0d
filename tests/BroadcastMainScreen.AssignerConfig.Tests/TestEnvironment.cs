using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;

namespace BroadcastMainScreen.AssignerConfig.Tests
{
    /// <summary>
    /// What the front panel program (025) has running before it builds the main screen's groups: the process's
    /// assigner, the soft key function group manager and the path number map viewer. Made once per test run.
    /// </summary>
    internal static class TestEnvironment
    {
        private sealed class TestAssigner : LocalAssigner
        {
            public TestAssigner() : base(64, 64) { }
        }

        private static readonly object StartLock = new object();
        private static bool started;

        public static void Start()
        {
            lock (StartLock)
            {
                if (started) return;
                new TestAssigner();
                new SoftKeyFunctionGroupManager();
                new PathNumMapViewer();
                started = true;
            }
        }
    }
}
