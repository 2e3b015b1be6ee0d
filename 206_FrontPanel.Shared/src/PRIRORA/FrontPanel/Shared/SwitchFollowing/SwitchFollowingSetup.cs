using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.SwitchFollowing
{
    /// <summary>
    /// The switch following settings that the setup menu's follow page (151) shows and sets: whether following is
    /// on ("SwitchFollowingActive"), and for each path regularity whether one switch follows the press of another
    /// ("&lt;follower&gt;Follows&lt;pressed&gt;&lt;regularity&gt;", e.g. "SoloingFollowsSelectInputChannel"). Each
    /// setting is a latching switch function at the setup's scope, made on first use, off until switched on.
    /// </summary>
    public class SwitchFollowingSetup
    {
        private static readonly object settingsLock = new object();
        private static readonly Dictionary<string, LatchFunction> settings = new Dictionary<string, LatchFunction>();

        /// <summary>Whether following is on at all.</summary>
        public bool FollowingActive => Setting("SwitchFollowingActive").IsOn;

        /// <summary>Whether the follower switch follows a press of the pressed switch on paths of the regularity.</summary>
        public bool Follows(FollowingSwitchType follower, FollowingSwitchType pressed, AssignerRegularity regularity)
        {
            return follower != pressed && Setting(follower + "Follows" + pressed + regularity).IsOn;
        }

        private static LatchFunction Setting(string name)
        {
            lock (settingsLock)
            {
                if (!settings.TryGetValue(name, out LatchFunction setting))
                {
                    setting = new LatchFunction(name);
                    settings.Add(name, setting);
                }
                return setting;
            }
        }

        /// <summary>A setting: a press switches it on or off, its LED shows it.</summary>
        private sealed class LatchFunction : AssignerFunction
        {
            private volatile bool isOn;

            public LatchFunction(string name)
                : base(name, AssignerRegularity.Default, 0, 0, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
            {
            }

            public bool IsOn => isOn;

            protected override void Input(ValueEventArgs e)
            {
                if (!(e is SwitchValueEventArgs press))
                {
                    return;
                }
                switch (press.SwitchValue)
                {
                    case SwitchEventType.Press:
                    case SwitchEventType.Toggle:
                        isOn = !isOn;
                        break;
                    case SwitchEventType.On:
                        isOn = true;
                        break;
                    case SwitchEventType.Off:
                        isOn = false;
                        break;
                    default:
                        return;
                }
                SendToDisplays(isOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }
    }
}
