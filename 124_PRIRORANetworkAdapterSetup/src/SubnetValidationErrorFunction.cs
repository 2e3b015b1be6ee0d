/*
 * Mirrors an adapter configuration's subnet clash flag onto an LED status output: after a
 * configuration is assigned, each clash-change notification turns the LED on while the subnet
 * clashes and off otherwise.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkTypes;

namespace PRIRORA.NetworkAdapterSetup
{
    public class SubnetValidationErrorFunction : AssignerFunction
    {
        private AdapterConfig m_adapterSubnetValidation;

        public SubnetValidationErrorFunction(NetAdapterId id) : 
            base(id + ".SubnetValidationErrorStatus",
                 AssignerRegularity.Supplementary,
                 0,
                 0,
                 DisplayAs.LED,
                 LedValueEventArgs.Off,
                 InputValidity.Analogue,
                 OutputValidity.Digital,
                 DisplayUnits.None,
                 LedColourType.Off,
                 true)
        {

        }

        public void AssignAdapterSubnetValidationInstance(AdapterConfig asnv)
        {
            // Detaching from the previous configuration stops its changes from still driving this
            // LED after a reassignment.
            if (m_adapterSubnetValidation != null)
            {
                m_adapterSubnetValidation.IpSubnetIsClashingChange -= OnIpSubnetIsClashingChange;
                m_adapterSubnetValidation = null;
            }

            m_adapterSubnetValidation = asnv;
            m_adapterSubnetValidation.IpSubnetIsClashingChange += OnIpSubnetIsClashingChange;
        }

        private void OnIpSubnetIsClashingChange(object sender, TextValueEventArgs eventArgs)
        {
            // The flag is read from the stored configuration, not from the event arguments.
            SendToDisplays(m_adapterSubnetValidation.IpSubnetIsClashing ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        /// <summary>
        /// Incoming values are ignored, so only the assigned configuration drives the LED.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
