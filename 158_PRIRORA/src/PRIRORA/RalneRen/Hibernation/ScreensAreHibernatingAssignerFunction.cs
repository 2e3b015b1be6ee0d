/*
 * Drives a read-only LED that lights only when the network setting HibernateScreensOnTimeout is on
 * and the last hibernation state pushed through IHibernates is Full. Each of the two inputs stores
 * its value and then recomputes the LED, so their order does not matter.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Hibernation
{
    public interface IHibernates
    {
        void SetHibernation(HibernationState hibernationState);
    }

    public class ScreensAreHibernatingAssignerFunction : ReadonlyLedAssignerFunction, IHibernates
    {
        public ScreensAreHibernatingAssignerFunction(string name, AssignerRegularity regularity, int regular, int index)
                : base(name, regularity, regular, index, LedValueEventArgs.Off)
        {
            // The internal control is assigned by name to the network setting, and its display
            // changes feed the should-hibernate flag.
            EventAssignerControl shouldHibernateCtrl = new EventAssignerControl("ScreensAreHibernating.ShouldHibernateCtrl",
                    AssignerRegularity.Continuous, 0, 0);
            shouldHibernateCtrl.DisplayChanged += OnShouldHibernateChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(shouldHibernateCtrl, "HibernateScreensOnTimeout",
                    AssignerRegularity.Continuous, 0, 0, AssignerFunctionLocation.Network);
        }

        private void OnShouldHibernateChanged(object _, ValueEventArgs valueEventArgs)
        {
            // Values that are not LED values are ignored and leave the flag as it was.
            if (!(valueEventArgs is LedValueEventArgs ledValueEventArgs)) return;
            // Any status other than Off counts as enabled.
            _shouldHibernate = ledValueEventArgs.LedStatus != LedStatus.Off;
            UpdateDisplaysState();
        }

        /// <summary>
        /// Explicit implementation, so this can only be called through an IHibernates reference.
        /// </summary>
        void IHibernates.SetHibernation(HibernationState hibernationState)
        {
            _hibernationState = hibernationState;
            UpdateDisplaysState();
        }

        private void UpdateDisplaysState()
        {
            if (_shouldHibernate)
            {
                // Partial and None both leave the LED off; only Full lights it.
                LedValueEventArgs displayState = _hibernationState == HibernationState.Full
                        ? LedValueEventArgs.On
                        : LedValueEventArgs.Off;
                SendToDisplays(displayState);
            }
            else
            {
                SendToDisplays(LedValueEventArgs.Off);
            }
        }

        /// <summary>
        /// Both fields keep their defaults until the first update, while the LED starts Off from
        /// the constructor.
        /// </summary>
        private bool _shouldHibernate;
        private HibernationState _hibernationState;
    }
}
