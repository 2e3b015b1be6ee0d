/*
 * Event data carrying a dual domain device configuration. The configuration is asserted non-null
 * when the object is constructed and again each time Configuration is read.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DualDomainRouting
{
    public class DualDomainRoutingConfigurationEventArgs : EventArgs
    {
        private readonly ISpecifiesDualDomainDevice _configuration;

        public DualDomainRoutingConfigurationEventArgs(ISpecifiesDualDomainDevice configuration)
        {
            PriroraAssert.Assert(configuration != null);

            _configuration = configuration;
        }

        public ISpecifiesDualDomainDevice Configuration
        {
            get
            {
                PriroraAssert.Assert(_configuration != null);
                return _configuration;
            }
        }
    }
}
