using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Functions
{
    /// <summary>
    /// The lock of a focus fader ("FocusFaderLockState"): a press locks the focus fader on its path or unlocks it;
    /// the LED shows the lock. A query started while the fader is locked leaves the fader on its path; the lock is
    /// let go when the query ends, so the fader follows paths again.
    /// </summary>
    public class FocusFaderLockStateFunction : AssignerFunction
    {
        private volatile bool locked;

        public FocusFaderLockStateFunction(string name, AssignerRegularity regularity, int regular, int index, NetworkFunctionId focusFaderPath, QueryManager queryManager)
            : base(name, regularity, regular, index, DisplayAs.Switch, LedValueEventArgs.Off, InputValidity.Valid, OutputValidity.Valid)
        {
            FocusFaderPath = focusFaderPath;
            queryManager.OnUnQueryEvent += () => SetLocked(false);
        }

        /// <summary>The path function of the focus fader this lock holds.</summary>
        public NetworkFunctionId FocusFaderPath { get; }

        public bool Locked => locked;

        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs press && press.SwitchValue == SwitchEventType.Press)
            {
                SetLocked(!locked);
            }
        }

        private void SetLocked(bool value)
        {
            locked = value;
            SendToDisplays(value ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }
    }
}
