/*
 * Exposes one adapter's subnet clash state as a read-only assigner function named
 * "<adapterId>.SubnetValidationInfo". AssignAdapterSubnetValidationSetup attaches it to an
 * AdapterConfig. Each clash change event then pushes that adapter's current clash flag and error
 * text to displays; nothing is sent before the first event.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkAdapterSetup
{
    public class AdapterSubnetValidationAssignerFunction : AssignerFunction
    {
        private AdapterConfig m_adapterSubnetValidation;

        public AdapterSubnetValidationAssignerFunction(NetAdapterId adapterId)
        :
            base
            (
                $"{adapterId}.SubnetValidationInfo", 
                AssignerRegularity.Actual, 0, 0,
                DisplayAs.AdapterSubnetValidationControl, 
                new SubnetValidationValueEventArgs(),
                InputValidity.ReadOnlyInput, OutputValidity.ReadOnlyOutput, DisplayUnits.No, 
                LedColourType.None, true
            )
        {

        }

        /// <summary>
        /// Detaching the previous adapter first means at most one adapter drives this function at a
        /// time.
        /// </summary>
        public void AssignAdapterSubnetValidationSetup(AdapterConfig asnv)
        {
            // detach in case it's reassigned a second time
            if (m_adapterSubnetValidation != null)
                m_adapterSubnetValidation.IpSubnetIsClashingChange -= OnIpSubnetIsClashingChange;

            m_adapterSubnetValidation = asnv;
            m_adapterSubnetValidation.IpSubnetIsClashingChange += OnIpSubnetIsClashingChange;
        }

        private void OnIpSubnetIsClashingChange(object sender, TextValueEventArgs eventArgs)
        {
            // The values are read from the adapter, not from the event args.
            SendToDisplays(
                new SubnetValidationValueEventArgs()
                {
                    SubnetIsClashing   = m_adapterSubnetValidation.IpSubnetIsClashing,
                    SubnetClashErrorStr = m_adapterSubnetValidation.IpSubnetClashErrorStr
                });
        }

        /// <summary>
        /// Empty because the function is read-only, so any input is ignored.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }
}
