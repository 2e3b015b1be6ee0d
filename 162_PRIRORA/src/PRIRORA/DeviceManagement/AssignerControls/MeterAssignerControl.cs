/*
 * Abstract base for tile meter controls that spread one reading over one or more meter drivers;
 * each instance registers itself with PriroraDeviceMeterManager when built. Prepare stores the
 * output validity, the overload mode, and the ballistics and dB flags. It turns meter prepare data
 * into bar info per driver, or for a plain real prepare builds a law to a 0 to 1 fraction instead.
 * Display turns an integer segment count or a real value into that fraction and fills the drivers
 * in list order, each taking its share of the total segments.
 */
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DisplayUtils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public abstract class MeterAssignerControl : AssignerControl
    {
        private static SeverityTraceSource _sst = new SeverityTraceSource("MeterAssignerControl", SourceLevels.Warning);

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileMeterDriver meterDriver) :
            this(name, regularity, regular, index, new[] { meterDriver }, false)
        { }

        protected MeterAssignerControl(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<TileMeterDriver> meterDrivers,
            bool useLargestPossibleFormat = false) : base(name, regularity, regular, index)
        {
            // At least one driver is required; m_meterBarInfos gets one entry per driver, and each
            // Prepare fills it.
            PriroraAssert.Assert(meterDrivers != null && meterDrivers.Count > 0, "MeterAssignerControl(): At least one TileMeterDriver must be specified.");
            PriroraDeviceMeterManager.Instance.AddMeter(this);
            _useLargestPossibleFormat = useLargestPossibleFormat;
            m_outputValidity = OutputValidity.Disabled;
            m_meterDrivers = meterDrivers;
            m_meterBarInfos = new MeterFormatConverter.SingleMeterBarInfo[m_meterDrivers.Count];
        }

        protected int NumTileMeterLegs => m_meterDrivers.Count;

        protected OutputValidity m_outputValidity;
        protected MeterOverloadDisplayMode m_meterOverloadDisplayMode;
        protected MeterFormatConverter.SingleMeterBarInfo[] m_meterBarInfos;
        protected readonly IReadOnlyList<TileMeterDriver> m_meterDrivers;

        private readonly bool _useLargestPossibleFormat;
        private ILaw _lastLaw;
        private bool _alreadyDidDynamics;
        public bool BallisticsAlreadyDone
        {
            get => _alreadyDidDynamics;
            private set => _alreadyDidDynamics = value;
        }

        private bool _valuesAlreadydB;
        protected bool ValuesAlreadydB
        {
            get => _valuesAlreadydB;
            private set => _valuesAlreadydB = value;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_outputValidity = e.OutputValid;
            // Clearing the law first means a meter Prepare leaves none, so later real values log
            // an error instead of using an old mapping.
            _lastLaw = null;

            IReadOnlyList<MeterFormatConverter.SingleMeterBarInfo> bars;

            if (e is MeterPrepareEventArgs meterPrepareArgs)
            {
                m_meterOverloadDisplayMode = meterPrepareArgs.MeterOverloadDisplayMode;
                BallisticsAlreadyDone = meterPrepareArgs.BallisticsAlreadyApplied;
                ValuesAlreadydB = meterPrepareArgs.ValuesAlreadydB;
                // Ballistics no longer required - trying to stop the double ballistics treatment - remains in the value query command
                bars = meterPrepareArgs.NumMeterSources != 0
                    ? MeterFormatConverter.ProcessPrepareData(NumTileMeterLegs, meterPrepareArgs, _useLargestPossibleFormat)
                    : Array.Empty<MeterFormatConverter.SingleMeterBarInfo>();
            }
            else
            {
                bars = Array.Empty<MeterFormatConverter.SingleMeterBarInfo>();
                // Only a real prepare yields a law, mapping values to the 0 to 1 fraction that
                // Display spreads over the drivers.
                if (e is RealPrepareEventArgs rPrep)
                {
                    // just want the law - it will produce a linear response apart from optional reverse / invert
                    _lastLaw = LawBuilder.MakeMeALaw
                        (rPrep,
                            1, 0, //these return values will be normalised 0-->1 when inverted.
                            0.25, false);
                }
            }

            for (int meterLeg = 0; meterLeg < NumTileMeterLegs; ++meterLeg)
            {
                // Legs past the number of bars returned get null, so no entry from an earlier
                // Prepare stays in place.
                m_meterBarInfos[meterLeg] = meterLeg < bars.Count ? bars[meterLeg] : null;
            }

            foreach (TileMeterDriver driver in m_meterDrivers)
            {
                if (e.DisplayAs == DisplayAs.Test)
                {
                    driver.DisplayTestColour(e.BaseColour);
                }
                else
                {
                    driver.DisplayTestColour(LedColourType.Grey);
                }
            }
        }

        public override void Display(ValueEventArgs e)
        {
            // An integer value is read as a count of lit segments out of this total, and each
            // driver's share of the 0 to 1 range is its own segments over this total.
            int totalMeterDriverSegments =
                m_meterDrivers.Sum(driver => GetSegmentCountFromDriver(driver));

            double? value = null;
            if (e is IntValueEventArgs intValue)
            {
                // For example, two 14-segment drivers give 28 in total, so an IntValue of 21
                // becomes 0.75.
                value = (double) intValue.IntValue / totalMeterDriverSegments;
            }
            else if (e is RealValueEventArgs realValue)
            {
                if (_lastLaw != null)
                {
                    value = _lastLaw.FunctionToControl(realValue.RealValue);
                }
                else
                {
                    _sst.TraceEvent(TraceEventType.Error,
                        "Display called with Real value, but no test mode law has been built");
                }
            }
            else if (e.GetType() != typeof(ValueEventArgs))
            {
                // Only value subclasses other than int and real are logged; a plain ValueEventArgs
                // leaves value null and changes nothing.
                _sst.TraceEvent(TraceEventType.Error, "Display called with unsupported value {0}", e);
            }

            if (value != null)
            {
                double floatingValue = value.Value;
                foreach (TileMeterDriver driver in m_meterDrivers)
                {
                    double driverNormValue;
                    // Once the remaining fraction is used up, this driver and every later one show
                    // empty.
                    if (floatingValue <= 0)
                    {
                        driverNormValue = 0.0;
                    }
                    else
                    {
                        double segmentsValue =
                            (double) GetSegmentCountFromDriver(driver) / totalMeterDriverSegments;
                        // A driver fills completely when the remaining fraction exceeds its share;
                        // otherwise it shows the part of its share that remains. Continuing 0.75
                        // over two 14-segment drivers, each share is 0.5: the first shows 1.0 and
                        // leaves 0.25, and the second shows 0.25 / 0.5 = 0.5.
                        if (segmentsValue < floatingValue)
                        {
                            driverNormValue = 1.0;
                        }
                        else
                        {
                            driverNormValue = floatingValue / segmentsValue;
                        }

                        // The driver's share is taken off the remainder whether or not the driver
                        // filled, so drivers fill strictly in list order.
                        floatingValue -= segmentsValue;
                    }

                    driver.DisplayTestModeFraction(driverNormValue);
                }
            }
        }

        public abstract void UpdateLevel();

        private static int GetSegmentCountFromDriver(TileMeterDriver driver)
        {
            // A driver that does not implement IDrivesSegmentedMeter is counted as 14 segments.
            return driver is IDrivesSegmentedMeter segMeterDriver
                ? segMeterDriver.NumSegments
                : 14;
        }
    }
}
