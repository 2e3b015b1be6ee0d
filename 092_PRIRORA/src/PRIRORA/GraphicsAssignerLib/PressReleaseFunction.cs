/*
 * Turns switch events into two caller-supplied callbacks: the start of a press runs OnPressed, and
 * a release runs OnReleased.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// An AssignerFunction whcih allows the asignee of the Action defines what happens when the assigner is
    /// pressed and when it is released
    /// </summary>
    public class PressReleaseFunction : DisableableAssignerFunction
    {
        private Action _onPressed;
        private Action _onReleased;

        public PressReleaseFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(name, regularity, regular, index)
        {
        }

        /// <summary>
        /// Either callback may be left null or replaced at any time; Input reads the field at the
        /// moment of each event.
        /// </summary>
        public Action OnPressed
        {
            set => _onPressed = value;
            get => _onPressed;
        }

        public Action OnReleased
        {
            set => _onReleased = value;
            get => _onReleased;
        }

        #region AssignerFunction implementation

        /// <summary>
        /// Only StartDown and Released are acted on. Other switch values and non-switch events are
        /// ignored, and an unset callback is skipped.
        /// </summary>
        protected override void Input(ValueEventArgs e)
		{
            if (e is SwitchValueEventArgs switchValueEventArgs)
            {
                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.StartDown:

                        _onPressed?.Invoke();
                        break;

                    case SwitchEventType.Released:

                        _onReleased?.Invoke();
                        break;
                }
            }
		}
		#endregion
	}
}
