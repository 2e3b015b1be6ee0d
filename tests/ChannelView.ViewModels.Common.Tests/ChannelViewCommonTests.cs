using System;
using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.ChannelView.ViewModels.Common.UserKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace ChannelView.ViewModels.Common.Tests
{
    /// <summary>Stands in for a function of the console (a user key's function, the layer manager's): what the channel view's controls send it.</summary>
    internal sealed class RecordingFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();

        public RecordingFunction(string name, AssignerRegularity regularity = AssignerRegularity.Global, int regular = 0)
            : base(new FunctionId(name, regularity, regular, 0), DisplayAs.TextBox) { }

        public bool Joined { get; private set; }

        public int Presses { get { lock (received) return received.OfType<SwitchValueEventArgs>().Count(e => e.SwitchValue == SwitchEventType.Press); } }

        public void JoinEnded() => Joined = true;

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }

        /// <summary>Joins the channel view's control to this function, as its groups do.</summary>
        public RecordingFunction JoinedTo(string control, AssignerRegularity regularity, int regular = 0, int index = 0)
        {
            TestMenu.OnUi(() => PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId(control, regularity, regular, index),
                AssignerControlLocation.Local, Id, AssignerFunctionLocation.Local));
            Assert.True(TestMenu.Eventually(() => Joined));
            return this;
        }

        public void Show(ValueEventArgs value) => TestMenu.OnUi(() => SendToDisplays(value));
    }

    public class ChannelViewCommonTests
    {
        // A user key of the channel view's side bar assigned a function: the key's button (the key's number less one)
        // joins it by its switch, at the key's number, and its label by its name display; it shows the function's LED
        // and the label, and a press on it goes to the function. The side bar holds one button per channel view user key.
        [Fact]
        public void AUserKeyAssignedShowsItsFunctionAndSendsItsPress()
        {
            TestMenu.Start();
            UserKeyButtonsViewModel keys = null;
            TestMenu.OnUi(() =>
            {
                keys = new UserKeyButtonsViewModel();
                // The side bar's scope: the keys take their own regularity, regular and index.
                keys.LoadInScope(new AssignerScope());
            });
            Assert.Equal(16, keys.UserKeyButtons.Length);
            var function = new RecordingFunction("UserKeyTalkback").JoinedTo("ChannelViewUserButton.Switch", AssignerRegularity.Fixed, 0, 3);
            var label = new ReadonlyStringAssignerFunction("ChannelViewUserKeysLabel3", AssignerRegularity.Global, 0, 0, string.Empty);
            TestMenu.OnUi(() => PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId("ChannelViewUserButton.DisplayName", AssignerRegularity.Fixed, 0, 3),
                AssignerControlLocation.Local, label.Id, AssignerFunctionLocation.Local));

            var key = keys.UserKeyButtons[2];
            Assert.True(TestMenu.Eventually(() =>
            {
                TestMenu.OnUi(() =>
                {
                    // What a function shows a control on joining is lost under Mono (TestMenu): shown again here.
                    label.PrepareAgain();
                    label.SendValue("TB");
                    function.SendToDisplays(LedValueEventArgs.On);
                });
                return key.Switch.BoolLedState && key.DisplayName.LabelDisplayText == "TB";
            }));
            Assert.False(keys.UserKeyButtons[3].Switch.BoolLedState);

            key.Switch.SendPress();
            Assert.True(TestMenu.Eventually(() => function.Presses == 1));
        }

        // The bank selector pages its layers five at a time, with one page indicator lit and the page buttons enabled
        // only where there is a page to go to.
        [Fact]
        public void TheBankSelectorPagesItsLayers()
        {
            TestMenu.Start();
            BankSelectorViewModel selector = null;
            TestMenu.OnUi(() => selector = new BankSelectorViewModel(15, 5, 4, 4));
            Assert.Equal((1, 3, false, true), (selector.CurrentLayerPage, selector.TotalLayerPages, selector.PageLeftEnabled, selector.PageRightEnabled));

            selector.PageLayersRightCommand.Execute(null);
            selector.PageLayersRightCommand.Execute(null);
            selector.PageLayersRightCommand.Execute(null);
            Assert.Equal((3, true, false), (selector.CurrentLayerPage, selector.PageLeftEnabled, selector.PageRightEnabled));
            Assert.Equal(new[] { false, false, true }, selector.CurrentLayerPageRadio);
            Assert.Equal(selector.LayerPanel.Skip(10), selector.CurrentLayerPanelPage);

            selector.PageLayersLeftCommand.Execute(null);
            Assert.Equal(new[] { false, true, false }, selector.CurrentLayerPageRadio);
            Assert.Equal(selector.LayerPanel.Skip(5).Take(5), selector.CurrentLayerPanelPage);
        }

        // The bank selector as the channel view loads it: the layer chosen on a tile is pressed again when the tile comes
        // back (a tile not seen before starts on its first layer); the bank the screen shows is highlighted only while the
        // screen shows the open (user) layers of the current tile on the lit layer, bank 3 for screen position 35.
        [Fact]
        public void TheBankSelectorRemembersATilesLayerAndHighlightsTheScreensBank()
        {
            TestMenu.Start();
            BankSelectorViewModel selector = null;
            TestMenu.OnUi(() =>
            {
                selector = new BankSelectorViewModel(15, 5, 4, 4);
                selector.Load();
            });
            const AssignerRegularity surface = AssignerRegularity.Keyboard | AssignerRegularity.Controller;
            var tile = new RecordingFunction("SelectTile").JoinedTo("BankSelectorCurrentTile", surface);
            var tiles = new RecordingFunction("ChannelTileIDsAndNames").JoinedTo("BankSelectorTileList", surface);
            var userLayers = new RecordingFunction("SelectUserLayerType").JoinedTo("BankSelectorUserLayers", surface);
            var screen = new RecordingFunction("AssignBankToScreen").JoinedTo("CurrentScreenBank", surface);
            var layer3 = new RecordingFunction("SelectLayer3").JoinedTo("BankSelectLayerPanel.SelectedButton", AssignerRegularity.QuickClick | AssignerRegularity.Keyboard, 3);

            tiles.Show(new TileNamesValueEventArgs(new List<Tuple<int, string>> { Tuple.Create(7, "Left"), Tuple.Create(8, "Right") }));
            tile.Show(new IntValueEventArgs(7));
            Assert.True(TestMenu.Eventually(() => selector.CurrentTileName == "Left" && selector.LayerPanel[0].ShowAsSelected));
            TestMenu.OnUi(() => selector.LayerPanel[2].Select());
            Assert.True(TestMenu.Eventually(() => layer3.Presses == 1));
            tile.Show(new IntValueEventArgs(8));
            Assert.True(selector.LayerPanel[0].ShowAsSelected && !selector.LayerPanel[2].ShowAsSelected);
            tile.Show(new IntValueEventArgs(7));
            Assert.True(selector.LayerPanel[2].ShowAsSelected && !selector.LayerPanel[0].ShowAsSelected);
            Assert.True(TestMenu.Eventually(() => layer3.Presses == 2));

            userLayers.Show(LedValueEventArgs.On);
            layer3.Show(LedValueEventArgs.On);
            screen.Show(new LayerPositionValueEventArgs("USER 7 3", 35));
            Assert.Equal(new[] { false, false, true, false }, selector.BankPanel.Select(bank => bank.ShowAsSelected));
            screen.Show(new LayerPositionValueEventArgs("FACT 7 3", 35));
            Assert.DoesNotContain(true, selector.BankPanel.Select(bank => bank.ShowAsSelected));
        }

        // A DAW pop-out panel, loaded as the side bar loads it, joins its switches at its workstation's number in the DAW
        // regularity the numbers come from: workstation 3's Pan switch lights from and presses to DAW 3's function.
        [Fact]
        public void ADawPopoutsSwitchJoinsItsWorkstationsFunction()
        {
            TestMenu.Start();
            DawPopoutViewModel daw = null;
            TestMenu.OnUi(() =>
            {
                daw = new DawPopoutViewModel(3);
                daw.LoadInScope(new AssignerScope());
            });
            var pan = new RecordingFunction("DawPan", AssignerRegularity.Daw, 3).JoinedTo("Daw.Pan", AssignerRegularity.Daw, 3);

            pan.Show(LedValueEventArgs.On);
            Assert.True(TestMenu.Eventually(() => daw.Pan.BoolLedState));
            daw.Pan.SendPress();
            Assert.True(TestMenu.Eventually(() => pan.Presses == 1));
        }
    }
}
