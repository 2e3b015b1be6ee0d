using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EmberLib.Glow;
using EmberLib.Glow.Framing;
using PRIRORA.CmdInterp;
using PRIRORA.EmberPlus;
using PRIRORA.EmberPlus.Diagnostics;
using PRIRORA.NetworkTypes;
using Xunit;

namespace EmberPlus.Tests
{
    /// <summary>
    /// The Ember+ provider as a program serves it: a tree handed to the service manager, and controllers on 127.0.0.1
    /// that speak framed Glow to it.
    /// </summary>
    public class ProviderTests
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        static EmberPlusServiceManager Manager => EmberPlusServiceManager.Instance;

        // root: [0] gain (read/write), [1] serial (read-only), [2] input: [2.0] trim, [2.1] phase
        static EmberPlusNode Tree() => new Node("console",
            new IntParameter("gain", ParameterAccessLevel.ReadWrite, 0),
            new IntParameter("serial", ParameterAccessLevel.ReadOnly, 7),
            new Node("input",
                new IntParameter("trim", ParameterAccessLevel.ReadWrite, 3),
                new IntParameter("phase", ParameterAccessLevel.ReadWrite, 0)));

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static ushort Running(out int port)
        {
            port = FreePort();
            ushort id = Manager.CreateService(port, Tree());
            Assert.True(Manager.StartService(id));
            return id;
        }

        [Fact]
        public void ParameterSetByAControllerIsPushedToEveryControllerAndReadBack()
        {
            ushort id = Running(out int port);
            using (var a = new Controller(port))
            using (var b = new Controller(port))
            {
                Assert.Contains(("0", "gain", "0"), a.Directory());
                b.Directory();

                a.Set("42", 0);

                Assert.Equal(new[] { ("0", "gain", "42") }, a.Next());
                Assert.Equal(new[] { ("0", "gain", "42") }, b.Next());
                Assert.Equal(new[] { ("0", "gain", "42"), ("1", "serial", "7"), ("2", "input", null) }, b.Directory());
            }
            Manager.DestroyService(id);
        }

        [Fact]
        public void RefusedWritesLeaveTheValueAndAnswerWithTheCurrentState()
        {
            ushort id = Running(out int port);
            using (var controller = new Controller(port))
            {
                controller.Set("9", 1);
                Assert.Equal(new[] { ("1", "serial", "7") }, controller.Next());

                controller.Set("loud", 0, type: 3);
                Assert.Equal(new[] { ("0", "gain", "0") }, controller.Next());

                Manager.UpdateServiceNodeHidden(id, new ushort[] { 0 }, true);
                controller.Set("5", 0);
                Assert.Empty(controller.Next());

                Manager.UpdateServiceNodeHidden(id, new ushort[] { 0 }, false);
                Assert.Contains(("0", "gain", "0"), controller.Directory());
            }
            Manager.DestroyService(id);
        }

        [Fact]
        public void DirectoryListsTheVisibleChildrenOfANodeAndAParameterItself()
        {
            ushort id = Running(out int port);
            using (var controller = new Controller(port))
            {
                Manager.UpdateServiceNodeHidden(id, new ushort[] { 2, 1 }, true);

                Assert.Equal(new[] { ("2.0", "trim", "3") }, controller.Directory(2));
                Assert.Equal(new[] { ("1", "serial", "7") }, controller.Directory(1));
            }
            Manager.DestroyService(id);
        }

        [Fact]
        public void ServiceTreeIsHiddenUntilStartedAndIdsAreReused()
        {
            ushort id = Manager.CreateService(FreePort(), Tree());
            var running = new List<bool>();
            Manager.RegisterForSeviceRunningEvent(id, (s, e) => running.Add(e.BoolValue));
            Assert.True(Manager.GetIsServiceNodeHidden(id, new ushort[] { 2, 0 }));

            Assert.True(Manager.StartService(id));
            Assert.False(Manager.GetIsServiceNodeHidden(id, new ushort[] { 2, 0 }));
            Manager.StopService(id);
            Assert.True(Manager.GetIsServiceNodeHidden(id, new ushort[] { 2, 0 }));
            Assert.Equal(new[] { true, false }, running);

            Manager.DestroyService(id);
            ushort again = Manager.CreateService(FreePort(), Tree());
            Assert.Equal(id, again);
            Manager.DestroyService(again);
        }

        [Fact]
        public void PortChangeOfARunningServiceMovesItsListener()
        {
            ushort id = Running(out int oldPort);
            double reported = 0;
            Manager.RegisterForSevicePortEvent(id, (s, e) => reported = e.RealValue);
            int newPort = FreePort();

            Manager.UpdateServicePort(id, newPort);

            Assert.Equal(newPort, reported);
            Assert.True(Manager.GetIsServiceRunning(id));
            using (var controller = new Controller(newPort))
            {
                Assert.Contains(("0", "gain", "0"), controller.Directory());
            }
            Assert.ThrowsAny<Exception>(() => new Controller(oldPort).Dispose());
            Manager.DestroyService(id);
        }

        // A start on a port that another program holds fails and leaves the service stopped, so it starts once the
        // port is free.
        [Fact]
        public void StartOnABusyPortFailsAndLeavesTheServiceStartable()
        {
            var holder = new TcpListener(IPAddress.Any, 0);
            holder.Start();
            int port = ((IPEndPoint)holder.LocalEndpoint).Port;
            ushort id = Manager.CreateService(port, Tree());

            Assert.False(Manager.StartService(id));
            Assert.False(Manager.GetIsServiceRunning(id));

            holder.Stop();
            Assert.True(Manager.StartService(id));
            using (var controller = new Controller(port))
            {
                Assert.Contains(("0", "gain", "0"), controller.Directory());
            }
            Manager.DestroyService(id);
        }

        [Fact]
        public void ConsoleCommandsRunHideAndListServices()
        {
            ushort id = Manager.CreateService(FreePort(), Tree());
            int port = Manager.GetServicePort(id);
            CommandBuilder.Init();

            string output = Type($"EMBERplus SeRViceRun true {id}\nEMBERplus NODEHide true {id} 2.1\nEMBERplus SeRVices\n");

            Assert.True(Manager.GetIsServiceRunning(id));
            Assert.True(Manager.GetIsServiceNodeHidden(id, new ushort[] { 2, 1 }));
            Assert.False(Manager.GetIsServiceNodeHidden(id, new ushort[] { 2, 0 }));
            Assert.Contains(port.ToString(CultureInfo.InvariantCulture), output);
            Manager.DestroyService(id);
        }

        static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        class Node : EmberPlusNode
        {
            public Node(string name, params EmberPlusElement[] children) : base(name)
            {
                ChildElements = children;
            }
        }

        class IntParameter : EmberPlusParameter<int>
        {
            public IntParameter(string name, ParameterAccessLevel access, int value) : base(name, ParameterType.Integer, access, value) { }

            protected override bool RequestSetValue(string value) => int.TryParse(value, out int parsed) && (RequestSetValue(parsed) || true);
            protected override string BuildStringValue() => Value.ToString(CultureInfo.InvariantCulture);
            protected override ValueEventArgs BuildValueEventArgs() => new IntValueEventArgs(Value);
        }

        /// <summary>A controller on 127.0.0.1: sends framed Glow and lists each root it gets back.</summary>
        sealed class Controller : IDisposable
        {
            readonly TcpClient tcp = new TcpClient();
            readonly BlockingCollection<GlowContainer> roots = new BlockingCollection<GlowContainer>();
            readonly GlowReader reader;

            public Controller(int port)
            {
                reader = new GlowReader((s, e) => roots.Add((GlowContainer)e.Root), (s, e) => { });
                if (!tcp.ConnectAsync(IPAddress.Loopback, port).Wait(Timeout)) throw new TimeoutException();
                new Thread(Receive) { IsBackground = true }.Start();
            }

            void Receive()
            {
                var buffer = new byte[512];
                try
                {
                    int count;
                    while ((count = tcp.GetStream().Read(buffer, 0, buffer.Length)) > 0) reader.ReadBytes(buffer, 0, count);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }

            void Send(GlowElement element)
            {
                var root = GlowRootElementCollection.CreateRoot();
                root.Insert(element);
                var output = new GlowOutput(true, 64, 0, (s, e) => tcp.GetStream().Write(e.FramedPackage, 0, e.FramedPackageLength));
                root.Encode(output);
                output.Finish();
            }

            public void Set(string value, int index, int type = 1)
            {
                Assert.True(GlowValue.TryParse(value, type, CultureInfo.InvariantCulture, out GlowValue glowValue));
                Send(new GlowQualifiedParameter(new[] { index }) { Value = glowValue });
            }

            public (string, string, string)[] Directory(params int[] path)
            {
                var command = new GlowCommand((int)CommandType.GetDirectory);
                if (path.Length == 0)
                {
                    Send(command);
                }
                else
                {
                    var node = new GlowQualifiedNode(path);
                    node.Insert(command);
                    Send(node);
                }
                return Next();
            }

            public (string, string, string)[] Next()
            {
                Assert.True(roots.TryTake(out GlowContainer root, Timeout), "no reply within the time limit");
                var listing = new Listing();
                listing.Walk(root);
                return listing.Items.ToArray();
            }

            public void Dispose()
            {
                tcp.Close();
                reader.Dispose();
            }
        }

        /// <summary>Each element of a reply as (path, identifier, value text); a node has no value.</summary>
        class Listing : GlowWalker
        {
            public readonly List<(string, string, string)> Items = new List<(string, string, string)>();

            protected override void OnParameter(GlowParameterBase glow, int[] path) => Items.Add((string.Join(".", path), glow.Identifier, glow.Value?.ToString()));
            protected override void OnNode(GlowNodeBase glow, int[] path) => Items.Add((string.Join(".", path), glow.Identifier, null));
            protected override void OnCommand(GlowCommand glow, int[] path) { }
            protected override void OnMatrix(GlowMatrixBase glow, int[] path) { }
            protected override void OnStreamEntry(GlowStreamEntry glow) { }
            protected override void OnFunction(GlowFunctionBase glow, int[] path) { }
            protected override void OnInvocationResult(GlowInvocationResult glow) { }
            protected override void OnTemplate(GlowTemplateBase glow, int[] path) { }
        }
    }
}
