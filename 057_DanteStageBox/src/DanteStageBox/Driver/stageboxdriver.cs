/*
 * Abstract base for stagebox Dante drivers: it keeps the channel ranges passed at construction and
 * reports them through the DanteChannelRanges override. Ownership queries and disposal go to
 * _localOwnershipEnforcer, which this class never assigns, so a subclass must set it before either
 * is used.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    internal abstract class StageBoxDriver : PriroraDanteDeviceDriver, IOwnable
    {
        private readonly DanteChannelRanges _danteChannelRanges;
        protected LocalOwnershipEnforcer _localOwnershipEnforcer;

        #region Construction

        internal StageBoxDriver(DeviceDriverConstructionArgs args, DanteChannelRanges danteChannelRanges)
            : base(args.DevicesHost, args.IndexOnHost)
        {
            // A null range set fails this assertion before it can be stored.
            PriroraAssert.Assert(danteChannelRanges != null);

            _danteChannelRanges = danteChannelRanges;
        }

        #endregion

        #region Base class overrides

        public override string ParameterNamePrefix
        {
            get
            {
                // Evaluates to "DanteStageBox.Device.".
                return "DanteStageBox" + ".Device.";
            }
        }
        
        /// <summary>
        /// An explicit interface member, so it is reachable only through an IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return _localOwnershipEnforcer.OwnershipContext;
            }
        }

        public override DanteChannelRanges DanteChannelRanges
        {
            get
            {
                return _danteChannelRanges;
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base disposal run even if disposing the enforcer throws.
            try
            {
                if (disposing)
                {
                    ((HardwareObject)_localOwnershipEnforcer).Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
