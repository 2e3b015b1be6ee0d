using System;

namespace DanteFacade
{
    public partial class DapiEnvironment
    {
        public unsafe DapiEnvironment()
        {
            m_id = new IntPtr(Module1.dapi_new());
        }
    }

    partial class HotThrottler
    {
        /// <param name="heatUpAmount">Added to the temperature by each call.</param>
        /// <param name="coolDownDelayMs">Quiet time before cooling starts.</param>
        /// <param name="coolDownRate">Cooling per second once it has started.</param>
        public HotThrottler(double heatUpAmount, ulong coolDownDelayMs, double coolDownRate)
        {
            m_heatUpAmount = heatUpAmount;
            m_coolDownDelayMs = coolDownDelayMs;
            m_coolDownRate = coolDownRate;
        }
    }

    public partial class DanteClockGrandmasterUuid
    {
        internal unsafe DanteClockGrandmasterUuid(dante_clock_grandmaster_uuid_t uuid) : base(uuid.data, 8)
        {
        }
    }
}

namespace DanteFacade.Domains
{
    public partial class DanteDomainUuid
    {
        static DanteDomainUuid()
        {
            AdHoc = new DanteDomainUuid(new byte[16]);
            None = new DanteDomainUuid(new byte[0]);
        }

        private DanteDomainUuid(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// The ad hoc domain has the all-zero UUID.
        /// </summary>
        public bool IsAdHocDomainUuid
        {
            get { return Equals(AdHoc); }
        }

        public bool IsManagedDomainUuid
        {
            get { return !Equals(AdHoc) && !Equals(None); }
        }
    }
}
