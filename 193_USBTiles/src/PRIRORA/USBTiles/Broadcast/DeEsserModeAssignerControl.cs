/*
 * Forwards an LED on/off value to a compressor LED meter driver as its de-esser mode, but only
 * while the most recent Prepare reported valid output.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles.Broadcast
{
    public sealed class DeEsserModeAssignerControl : AssignerControl
    {
        private readonly CompLedMeterDriver m_compLedMeterDriver;
        private bool m_lockMap;

        public DeEsserModeAssignerControl(string name, AssignerRegularity regularity, int regular, int index, CompLedMeterDriver compLedMeterDriver)
            : base(name, regularity, regular, index)
        {
            m_compLedMeterDriver = compLedMeterDriver;
        }

        /// <summary>
        /// Until Prepare has reported Valid, m_lockMap is false and every value is dropped, as are
        /// arguments that are not LedValueEventArgs. LedStatus.On sets DeEsserMode true; any other
        /// status sets it false.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            if (m_lockMap)
            {
                LedValueEventArgs LedValueEventArgs;
                LedValueEventArgs = e as LedValueEventArgs;
                if (LedValueEventArgs != null)
                    m_compLedMeterDriver.DeEsserMode = LedValueEventArgs.LedStatus == LedStatus.On;
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_lockMap = e.OutputValid == OutputValidity.Valid;
        }
    }
}
