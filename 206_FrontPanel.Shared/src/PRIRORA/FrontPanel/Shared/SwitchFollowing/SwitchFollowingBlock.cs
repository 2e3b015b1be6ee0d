using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.SwitchFollowing
{
    /// <summary>
    /// The following switches of one path: its select, solo, listen and query functions, each watched through a
    /// control. When one of them is switched on and following is on, every other switch that the setup says follows
    /// it is pressed too (for the path's regularity), unless its press handler refuses the press for its current
    /// value (by default a switch already on is not pressed again).
    /// </summary>
    public class SwitchFollowingBlock
    {
        private readonly SwitchFollowingSetup setup;
        private readonly Dictionary<FollowingSwitchType, Member> members = new Dictionary<FollowingSwitchType, Member>();

        public SwitchFollowingBlock(SwitchFollowingSetup setup, IDictionary<FollowingSwitchType, NetworkFunctionId> subFunctions)
        {
            this.setup = setup;
            foreach (KeyValuePair<FollowingSwitchType, NetworkFunctionId> subFunction in subFunctions)
            {
                members.Add(subFunction.Key, new Member(this, subFunction.Key, subFunction.Value));
            }
        }

        /// <summary>
        /// Decides, from the follower's current value, whether a follower of this type is pressed when the switch
        /// it follows is switched on.
        /// </summary>
        public void SetCustomPressHandler(FollowingSwitchType switchType, Func<LedValueEventArgs, bool> pressWhen)
        {
            if (members.TryGetValue(switchType, out Member member))
            {
                member.PressWhen = pressWhen;
            }
        }

        private void SwitchedOn(Member pressed)
        {
            if (!setup.FollowingActive)
            {
                return;
            }
            foreach (Member follower in members.Values.Where(m => m != pressed && setup.Follows(m.SwitchType, pressed.SwitchType, pressed.FunctionId.Regularity)))
            {
                if (follower.PressWhen(follower.Value))
                {
                    follower.Press();
                }
            }
        }

        private sealed class Member
        {
            private readonly SwitchFollowingBlock block;
            private readonly EventAssignerControl control;

            public Member(SwitchFollowingBlock block, FollowingSwitchType switchType, NetworkFunctionId functionId)
            {
                this.block = block;
                SwitchType = switchType;
                FunctionId = functionId;
                PressWhen = value => value == null || value.LedStatus != LedStatus.On;
                control = new EventAssignerControl("SwitchFollowing." + switchType, functionId.Regularity, functionId.Regular, functionId.Index);
                control.DisplayChanged += OnDisplayChanged;
                AssignerLib.Assigner.TheAssigner.AssignById(control, functionId, functionId.Location);
            }

            public FollowingSwitchType SwitchType { get; }
            public NetworkFunctionId FunctionId { get; }
            public Func<LedValueEventArgs, bool> PressWhen { get; set; }
            public LedValueEventArgs Value { get; private set; }

            public void Press()
            {
                control.Send(SwitchValueEventArgs.Press);
            }

            private void OnDisplayChanged(object sender, ValueEventArgs e)
            {
                if (!(e is LedValueEventArgs led))
                {
                    return;
                }
                bool switchedOn = led.LedStatus == LedStatus.On && (Value == null || Value.LedStatus != LedStatus.On);
                Value = led;
                if (switchedOn)
                {
                    block.SwitchedOn(this);
                }
            }
        }
    }
}
