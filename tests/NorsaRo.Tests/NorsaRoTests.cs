using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NorsaRo;
using Xunit;

namespace NorsaRo.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>The device end of the emulation: keeps each keyboard and mouse state it is sent.</summary>
    internal sealed class EmulatedHost : IManagesKeyboardEmulation, IManagesMouseEmulator
    {
        public readonly BlockingCollection<PriroraDeviceKeyboardState> Keys = new BlockingCollection<PriroraDeviceKeyboardState>();
        public readonly BlockingCollection<PriroraDeviceMouseState> Mouse = new BlockingCollection<PriroraDeviceMouseState>();

        public void SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo, int? tileId = null) => Keys.Add(keyCombo);

        public void SendMouseStateToDevice(PriroraDeviceMouseState mouseState) => Mouse.Add(mouseState);
    }

    internal sealed class SoftKeyControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();
        public string[] Legends;

        public SoftKeyControl(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            PrepareChanged += (s, e) => Legends = e.Legends;
        }
    }

    public class NorsaRoTests
    {
        private static readonly EmulatedHost Host = new EmulatedHost();

        static NorsaRoTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            new KeyboardEmulationManager(Host);
            new MouseEmulationManager(Host);
        }

        private static HidKeyCommand Key(HidKeyboardKeyCode code, HidKeyboardModifierKeys modifiers = 0, int msDelayBefore = 0) =>
            new HidKeyCommand { HidKeyCode = code, Modifiers = modifiers, MsDelayBefore = msDelayBefore };

        private static SoftKeyControl Assign(AssignerFunction function)
        {
            var control = new SoftKeyControl(function.Id.Name + "Control");
            TestAssigner.Instance.AssignById(control, function.Id, AssignerFunctionLocation.Local);
            control.Displays.Clear();
            return control;
        }

        private static string Next()
        {
            Assert.True(Host.Keys.TryTake(out var state, 2000), "no key state reached the device");
            return state.ToString();
        }

        private static void NothingMore()
        {
            Assert.False(Host.Keys.TryTake(out var state, 150), "unexpected " + state);
        }

        private static readonly string Released = PriroraDeviceKeyboardState.ReleaseCombo.ToString();

        [Fact]
        public void A_soft_key_holds_its_key_down_on_the_host_while_pressed()
        {
            var softKey = new KeyboardSoftKeyAssignerFunction("SoftKeyShiftA", AssignerRegularity.Global, 0, 0, new[] { "A" },
                Key(HidKeyboardKeyCode.Keyboard_A_And_a, HidKeyboardModifierKeys.LeftShiftModifier));
            var control = Assign(softKey);
            Assert.Equal(new[] { "A" }, control.Legends);

            control.Send(SwitchValueEventArgs.Press);
            Assert.Equal("LeftShiftModifier | Keyboard_A_And_a", Next());
            NothingMore();

            control.Send(SwitchValueEventArgs.Release);
            Assert.Equal(Released, Next());
            Assert.Equal(new[] { LedStatus.On, LedStatus.Off }, control.Displays.ConvertAll(d => ((LedValueEventArgs)d).LedStatus).ToArray());
        }

        [Fact]
        public void A_sequence_is_typed_on_press_as_taps_in_order_each_after_its_delay()
        {
            var softKey = new KeyboardSoftKeyAssignerFunction("SoftKeyOk", AssignerRegularity.Global, 0, 0, new[] { "OK" },
                new[] { Key(HidKeyboardKeyCode.Keyboard_O_And_o), Key(HidKeyboardKeyCode.Keyboard_K_And_k, msDelayBefore: 200) });
            var control = Assign(softKey);

            var clock = Stopwatch.StartNew();
            control.Send(SwitchValueEventArgs.Press);
            Assert.Equal("0 | Keyboard_O_And_o", Next());
            Assert.Equal(Released, Next());
            Assert.Equal("0 | Keyboard_K_And_k", Next());
            Assert.True(clock.ElapsedMilliseconds >= 200, "K came after " + clock.ElapsedMilliseconds + " ms");
            Assert.Equal(Released, Next());

            // The release of a typed sequence sends nothing more.
            control.Send(SwitchValueEventArgs.Release);
            NothingMore();
        }

        [Fact]
        public void A_soft_key_without_keys_takes_no_input_until_a_sequence_is_set()
        {
            var softKey = new KeyboardSoftKeyAssignerFunction("SoftKeyLater", AssignerRegularity.Global, 0, 0, new[] { "Later" });
            var control = Assign(softKey);

            control.Send(SwitchValueEventArgs.Press);
            NothingMore();
            Assert.Empty(control.Displays);

            softKey.SetKeySequence(new KeyCommandValueEventArgs(new List<HidKeyCommand> { Key(HidKeyboardKeyCode.Keyboard_Escape) }));
            control.Send(SwitchValueEventArgs.Press);
            Assert.Equal("0 | Keyboard_Escape", Next());
            control.Send(SwitchValueEventArgs.Release);
            Assert.Equal(Released, Next());

            // An empty sequence makes the key take no input again: its LED no longer follows the press.
            softKey.SetKeySequence(new KeyCommandValueEventArgs(new List<HidKeyCommand>()));
            control.Displays.Clear();
            control.Send(SwitchValueEventArgs.Press);
            Assert.Empty(control.Displays);
            NothingMore();
        }

        [Fact]
        public void A_scroll_reaches_the_host_as_mouse_wheel_clicks_only()
        {
            var control = new SoftKeyControl("MouseScrollControl");
            TestAssigner.Instance.AssignByName(control, "MouseScrollAssignerFunction", AssignerRegularity.Once, 0, 0, AssignerFunctionLocation.Local);

            control.Send(new ScrollValueEventArgs(-3));

            Assert.True(Host.Mouse.TryTake(out var state, 2000), "no mouse state reached the device");
            Assert.Equal("MouseState: dx 0, dy 0, wheel -3, buttons 0", state.ToString());
        }
    }
}
