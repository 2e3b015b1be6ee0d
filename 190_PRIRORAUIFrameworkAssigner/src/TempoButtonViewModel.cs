/*
 * Turns taps from a command or a direct call into tempo values sent through EventAssignerControl.
 * A TempoTapTimer produces the values and is fed real-valued prepare data. Display values are
 * ignored.
 */
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using TempoTapTimer = PRIRORA.RalneRen.Platform.TempoTapTimer;

namespace PRIRORA.UIFramework.Assigner
{
    public class TempoButtonViewModel : AssignerControlViewModel
    {
        private readonly TempoTapTimer.TempoTapTimer _coordinator;

        public TempoButtonViewModel()
        {
            this._coordinator = new TempoTapTimer.TempoTapTimer();
            CreateCommands();
        }

        public ICommand ActualPrePressCommand { get; protected set; }

        private void CreateCommands()
        {
            ActualPrePressCommand = new SimpleCommand { ExecuteDelegate = OnActualPrePress };
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var rtpe = e as RealPrepareEventArgs;
            // Other prepare arg types are dropped.
            if (rtpe != null)  _coordinator.HandlePrepareData(rtpe);
        }

        // Functionality
        public void OnTempoTap()
        {
            var currentTimeInTempo = _coordinator.TapInput();
            // TapInput may return null, and then nothing is sent; a result is also dropped while
            // no control is built.
            if (currentTimeInTempo != null && EventAssignerControl != null)
            {
                EventAssignerControl.Send(currentTimeInTempo);
            }
        }

        private void OnActualPrePress(object parameter)
        {
            // The command parameter is unused.
            OnTempoTap();
        }
    }
}
