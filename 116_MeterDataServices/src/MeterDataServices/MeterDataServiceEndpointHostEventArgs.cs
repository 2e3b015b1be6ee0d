using System;

namespace MeterDataServices
{
    using System;
    using System.Net;

    /// <summary>
    /// Carries the service host IP for ServiceHostIpChanged, stored exactly as passed.
    /// </summary>
    public class MeterDataServiceEndpointHostEventArgs : EventArgs
    {
        private readonly IPAddress meterDataServiceHostIpAddress;

        public MeterDataServiceEndpointHostEventArgs(IPAddress meterDataServiceHostIpAddress)
        {
            this.meterDataServiceHostIpAddress = meterDataServiceHostIpAddress;
        }

        public IPAddress MeterDataServiceHostIpAddress
        {
            get { return meterDataServiceHostIpAddress; }
        }
    }
}
