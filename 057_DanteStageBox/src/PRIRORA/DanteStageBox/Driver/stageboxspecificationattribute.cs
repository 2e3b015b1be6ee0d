namespace PRIRORA.DanteStageBox.Driver
{
    using DraneNo.IODevice.Construction;

    /// <summary>Provides information about a specific model of an PRIRORA Stagebox  </summary>
    public class StageBoxSpecificationAttribute : DeviceSpecificationAttribute
    {
        /// <summary> Initialises a new instance of the StageBoxSpecificationAttribute class.</summary>
        /// <param name="audioInputCount">The number of audio input channels in the Stagebox</param>
        /// <param name="audioOutputCount">The number of audio output channels in the Stagebox</param>
        /// <param name="gpiInputCount">The number of GPI input channels in the Stagebox</param>
        /// <param name="gpiOutputCount">The number of GPI output channels in the Stagebox</param>
        public StageBoxSpecificationAttribute(ushort audioInputCount = 0, ushort audioOutputCount = 0, ushort gpiInputCount = 0, ushort gpiOutputCount = 0)
            : base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, 0, 0)
        {
                // These hardware counts are fixed here rather than taken as arguments, so every
                // model described by this attribute reports seven sensors, two fans and two power
                // supplies.
                this.TemperatureSensorCount = 7;
                this.FanCount = 2;
                this.PsuCount = 2;
                // Set for every stage box model, whatever channel counts are given.
                this.ImplementsPriroraConMonProtocol = true;
        }
    }
}
