using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.GenericControl.Reporting;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// Generic control functionality specific for a MADI-on-Blacklight product.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(GlobalController))]
    [Export]
    public sealed class GlobalMadiOnBlacklightController : BulkIOFamilyController
    {
        private readonly GlobalBlacklightController childController;

        [ImportingConstructor]
        private GlobalMadiOnBlacklightController(BlacklightIOProvider blacklightIOProvider, GlobalBlacklightController childController)
            : base(blacklightIOProvider.MadiIoRange)
        {
            this.childController = childController;
        }

        public override IEnumerable<string> RangeNames
        {
            get { return AssignerRegularityHelper.AllRegulars(Regularity).Select(o => o.ToString(CultureInfo.InvariantCulture)); }
        }

        public override IEnumerable<string> GlobalPortNames
        {
            get { return NumericalPortNames; }
        }

        public override int NumMadiPortsPerRange
        {
            get
            {
                // Each port range always holds eight MADI ports.
                return 8;
            }
        }

        protected override AssignerRegularity Regularity
        {
            get
            {
                return AssignerRegularity.BlacklightPort;
            }
        }

        /// <summary>
        /// Gets the MADI-on-Blacklight port range drivers.
        /// </summary>
        /// <returns>An array of the created MADI-on-Blacklight port range driver objects</returns>
        protected override MadiPortRangeDriver[] GetMadiPortRangeDrivers()
        {
            var ret = new List<MadiPortRangeDriver>();
            // Primary ranges come first and are named in order from RangeNames; Zip stops at the
            // shorter sequence, so surplus drivers or names are dropped.
            ret.AddRange(GetPortDrivers(RedundancyRank.Main).Select(o => o.MadiOnBlacklight).Zip(RangeNames, 
                (o, s) =>
                {
                    ((Card)o).Name = s;
                    return o;
                }));
            // Secondary ranges are added only when redundant DSP is supported, and they reuse the
            // same names as the primaries.
            if (Options.Options.SupportsRedundantDsp)
            { 
                ret.AddRange(GetPortDrivers(RedundancyRank.Backup).Select(o => (MadiOnBlacklightDriver) o.MadiOnBlacklight)
                    .Zip(RangeNames, (o, s) =>
                {
                    ((Card)o).Name = s;
                    return o;
                }));
            }

            return ret.ToArray();
        }

        protected override void FinishInit()
        {
            base.FinishInit();
            // Every driver returned is treated as primary, so the cast in GetPortDrivers throws if
            // any other driver kind comes back.
            foreach (PrimaryBlacklightPortDriver port in GetPortDrivers(RedundancyRank.Main))
            {
                port.HandleFinishInitComplete();
            }
        }

        /// <summary>
        /// Returns either all primary <see cref="BlacklightPortDriver" /> or all secondary ones
        /// depending on rank provided.
        /// </summary>
        /// <param name="rank">The rank (Main or Backup).</param>
        /// <returns>All blacklight port drivers of the specified rank.</returns>
        private IEnumerable<PrimaryBlacklightPortDriver> GetPortDrivers(RedundancyRank rank)
        {
            return RangeIndices.ToArray().Select(
                i => BlacklightPortDriversRegistry.GetPortByGlobalIndex(rank, i)).Cast<PrimaryBlacklightPortDriver>();
        }

        /// <summary>
        /// Use the parent range drivers to construct the range controllers
        /// </summary>
        /// <param name="madiPortRangeDrivers">Array of port ranges.</param>
        /// <returns>An array of controllers for the MADI-on-Blacklight ranges</returns>
        protected override MadiPortRangeController[] GetMadiPortRangeControllers(MadiPortRangeDriver[] madiPortRangeDrivers)
        {
            // Controllers are taken from the primary port controllers of the child controller; the
            // range drivers passed in are not used.
            var pathLayouts = childController.PrintAddin.OfType<global::Blacklight.GenericControl.PrimaryPortController>();
            return pathLayouts.Select(o => o.MadiOnBlacklightController).ToArray();
        }
    }
}
