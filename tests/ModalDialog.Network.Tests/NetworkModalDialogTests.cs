using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using PRIRORA.ModalDialogLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace ModalDialog.Network.Tests
{
    internal sealed class RecordingDisplay : IModalDialogDisplay
    {
        public readonly BlockingCollection<DisplayData> Shown = new BlockingCollection<DisplayData>();

        public event DialogStatusChangeEventHandler DialogStatusChange;
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        public void Display(DisplayData displayData) => Shown.Add(displayData);

        public void Hide(Guid id) {}

        public void Respond(Guid id, ResponseType type) => ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(new DialogResponseData(id, type)));
    }

    public class NetworkModalDialogTests
    {
        private static readonly TimeSpan s_wait = TimeSpan.FromSeconds(15);

        [Fact]
        public void DialogShownByOneProgramIsRelayedToAnotherWhoseAnswerComesBack()
        {
            // DialogService.CreateService also opens a named pipe, which a client on this machine takes first, and Mono's
            // WCF has no duplex session over named pipes: the relay is opened over its TCP binding alone.
            new SingletonManagedService<IModalDialogRelayService>(new ModalDialogRelayService(),
                new[] { DialogService.GetServiceBindings()[1] }).OpenService();
            var serverSettings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47777, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var server = new NetworkDatabase(serverSettings, NetworkGroupManager.Instance))
            {
                server.StartDiscovering(NetworkComponentType.AudioServer);
                server.MakeDiscoverable();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SetupMenu);

                var setupDisplay = new RecordingDisplay();
                DialogClient.CreateClient(ComponentType.Setup, setupDisplay);
                var onAirDisplay = new RecordingDisplay();
                var onAir = new NetworkModalDialogManager(new IModalDialogDisplay[] { onAirDisplay }, ComponentType.OnAir);

                var request = new RequestData(DialogType.UserPrompt, "Reset", "Reset the console?");
                Guid id = Singleton<PRIRORA.ModalDialogLib.ModalDialog>.Instance.DialogManager.ShowDialog(request);
                Assert.Equal(id, setupDisplay.Shown.Take().DataId);

                // The other program shows it...
                DisplayData relayed;
                do
                {
                    Assert.True(onAirDisplay.Shown.TryTake(out relayed, s_wait), "the dialog was not relayed");
                } while (relayed.DataId != id);

                // ...and its answer reaches the program that asked.
                onAirDisplay.Respond(id, ResponseType.Yes);
                Assert.True(request.WaitForResponseData((int)s_wait.TotalMilliseconds));
                Assert.Equal(ResponseType.Yes, request.Response.Type);
            }
        }

        [Fact]
        public void DialogsFromElsewhereAreShownOnlyWhereTheirScopeAndTargetsSayAndWithoutButtonsBeyondTheirMachine()
        {
            var display = new RecordingDisplay();
            var manager = new NetworkModalDialogManager(new IModalDialogDisplay[] { display }, ComponentType.OnAir);
            var otherMachine = new ClientIdentification(ComponentType.Setup, null);
            otherMachine.UpdateIpAddr("10.0.0.9");
            var thisMachine = new ClientIdentification(ComponentType.Setup, null);

            DisplayData Relay(RequestData request, ClientIdentification creator)
            {
                request.DialogId = Guid.NewGuid();
                var dialogs = new List<DialogData> { new DialogData(request, creator, DateTime.Now) };
                ((IModalDialogServiceCallback)manager).ReturnDialogs(new DialogListData(creator.ClientGuid, 1, dialogs));
                return display.Shown.TryTake(out DisplayData shown) && shown.DataId == request.DialogId ? shown : null;
            }

            Assert.True(Relay(new RequestData(DialogType.UserPrompt, "t", "b"), otherMachine).HideButtons);
            Assert.False(Relay(new RequestData(DialogType.UserPrompt, "t", "b"), thisMachine).HideButtons);
            Assert.NotNull(Relay(new RequestData(DialogType.UserPrompt, "t", "b", NetworkDisplayScope.LocalMachine, null), thisMachine));
            Assert.Null(Relay(new RequestData(DialogType.UserPrompt, "t", "b", NetworkDisplayScope.LocalMachine, null), otherMachine));
            Assert.Null(Relay(new RequestData(DialogType.UserPrompt, "t", "b", NetworkDisplayScope.LocalNetworkGroup, null),
                new ClientIdentification(ComponentType.Setup, "Studio2")));
            Assert.NotNull(Relay(new RequestData(DialogType.UserPrompt, "t", "b", new List<string> { "127.0.0.1" }), otherMachine));
            Assert.Null(Relay(new RequestData(DialogType.UserPrompt, "t", "b", new List<string> { "10.0.0.9" }), otherMachine));
            Assert.Null(Relay(new RequestData(DialogType.UserPrompt, "t", "b", new List<ComponentType> { ComponentType.Setup }), otherMachine));
        }
    }
}
