using PRIRORA.AssignerLib;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.AudioServer.CueAutomation
{
    public sealed partial class CueManager
    {
        /// <summary>
        /// The live states of the GPI ports that the cues' GPIO input actions listen on, shown on "All Ports GPI
        /// States" (the automation menu's input actions list, 196, shows them beside each action).
        /// </summary>
        public sealed class CueGpioCollection
        {
            private AssignerFunction m_statesFunction;

            public void Init(CueManager cueManager)
            {
                m_statesFunction = new GpiStatesFunction();
                cueManager.m_gpioCollection = this;
                GpiSignalDestRegistry.Instance.StatesChanged += (sender, states) => m_statesFunction.SendToDisplays(states);
            }

            private sealed class GpiStatesFunction : AssignerFunction
            {
                // The automation menu's input actions list (196) names it at Regular 0 0.
                public GpiStatesFunction()
                    : base("All Ports GPI States", AssignerRegularity.Regular, 0, 0, DisplayAs.Text, new GpoStatesListValueEventArgs(),
                           InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.None)
                {
                }

                protected override void Input(ValueEventArgs e)
                {
                }
            }
        }

        /// <summary>Keeps the GPIO collection the server's start made for the cue list.</summary>
        private CueGpioCollection m_gpioCollection;
    }
}
