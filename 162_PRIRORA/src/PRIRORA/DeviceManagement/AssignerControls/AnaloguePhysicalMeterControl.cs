using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// An AssignerControl for binding an Analogue meter
    /// </summary>
    public class AnalogueCompMeterControl : CompMeterAssignerControl
    {
        private readonly AnalogueMeterBacklightControl m_analoguePhysicalMeterBacklightAssigner;

        /// <summary>
        /// Constructs Assigner Control
        /// </summary>
        public AnalogueCompMeterControl(string name, AssignerRegularity regularity, int regular, int index, AnalogueMeterDriver analogueMeterDriver)
            : base(name, regularity, regular, index, analogueMeterDriver, analogueMeterDriver)
        {
            // The backlight control is named after this control with a ".Brightness" suffix and
            // drives the same meter driver.
            m_analoguePhysicalMeterBacklightAssigner = new AnalogueMeterBacklightControl(
                name + ".Brightness", regularity, regular, index, analogueMeterDriver);
        }

        /// <summary>
        /// Enables access to the brightness assigner.
        /// </summary>
        public AnalogueMeterBacklightControl BacklightControl { get { return m_analoguePhysicalMeterBacklightAssigner; } }
    }

    /// <summary>
    /// An AssignerControl for binding a Led Display Output for the backlight of an Analogue meter.
    /// </summary>
    public class AnalogueMeterBacklightControl : DisplayIfValidEventAssignerControl
    {
        private readonly AnalogueMeterDriver m_analogueMeterDriver;
        private bool m_lastLedDisplayValue;
        private readonly System.Collections.Generic.List<ILedDimmer> m_ledDimmers = new System.Collections.Generic.List<ILedDimmer>();

        /// <summary>
        /// Constructs Assigner Control
        /// </summary>
        public AnalogueMeterBacklightControl(string name, AssignerRegularity regularity, int regular, int index, AnalogueMeterDriver analogueMeterDriver)
            : base(name, regularity, regular, index)
        {
            m_analogueMeterDriver = analogueMeterDriver;

            DisplayIfValidChanged+=new System.EventHandler<ValueEventArgs>(OnLedDisplay);
        }

        private void OnLedDisplay(object sender, ValueEventArgs e)
        {
            // Only an LedValueEventArgs whose status is not Off lights the backlight; any other
            // event type turns it off.
            m_lastLedDisplayValue = (e is LedValueEventArgs) && ((LedValueEventArgs)e).LedStatus != LedStatus.Off;
            ChangeBrightness();
        }

        /// <summary>
        /// The Assigner Lib creates ILedDimmers for the meter and this method must be called
        /// so that they are monitored for backlight brightness changes.
        /// </summary>
        /// <param name="ledDimmer">The dimmer to monitor.</param>
        public void RegisterLedDimmer(ILedDimmer ledDimmer)
        {
            lock (m_ledDimmers)
            {
                m_ledDimmers.Add(ledDimmer);
            }
            // The subscription is made outside the lock, and the new dimmer takes part in the next
            // brightness calculation.
            ledDimmer.BrightnessFractionChanged += OnLedBrightnessChanged;
        }

        private void OnLedBrightnessChanged(object sender, System.EventArgs e)
        {
            ChangeBrightness();
        }

        private void ChangeBrightness()
        {
            double newBrightnessValue;
            // When the LED display is off, the backlight is 0 whatever the dimmers say.
            if (!m_lastLedDisplayValue)
            {
                newBrightnessValue = 0.0;
            }
            else
            {
                // The brightness is the product of all dimmer fractions. For example, 0.5 and 0.8
                // give 0.4, and no registered dimmers give full brightness, 1.0.
                newBrightnessValue = 1.0;
                // The lock is needed because dimmer events can run while another dimmer is being
                // registered.
                lock (m_ledDimmers)
                {
                    foreach (ILedDimmer ledDimmer in m_ledDimmers)
                    {
                        newBrightnessValue *= ledDimmer.BrightnessFraction;
                    }
                }
            }
            m_analogueMeterDriver.MeterBrightnessFraction = newBrightnessValue;
        }
    }
}
