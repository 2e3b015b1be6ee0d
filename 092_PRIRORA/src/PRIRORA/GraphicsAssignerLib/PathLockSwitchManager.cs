using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Keeps the pathlock switches of a channel view in step with the strip lock states
    /// </summary>
    public class PathLockSwitchManager
    {
        /// <summary>
        /// The trace source used for debugging
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PathLockSwitchManager", SourceLevels.Warning);

        /// <summary>
        /// The wrapped bankgroupassigner
        /// </summary>
        private readonly BankGroupAssigner m_bankGroupAssigner;

        /// <summary>
        /// Constructs a new instance of the pathlockswitchmanager
        /// </summary>
        public PathLockSwitchManager(BankGroupAssigner bankGroupAssigner, int channelViewNumber)
        {
            // A switch manager is only meant to be created when path lock is enabled, since it
            // subscribes to the lock manager unconditionally below.
            PriroraAssert.Assert(Options.Options.HasPathLayerLock);

            s_trace.TraceEvent(TraceEventType.Information, 0, @"Creating PathLockSwitchManager for channel view {0}", channelViewNumber);

            // -1 marks that no bay has been resolved yet; SwitchInput ignores presses and lock
            // events match no bay until the first bank or layer change sets it.
            m_viewedBayRegular = -1;
            m_bankGroupAssigner = bankGroupAssigner;
            m_bankGroupAssigner.OnBankChanged += HandleBankChanged;
            m_bankGroupAssigner.OnLayerChanged += HandleLayerChanged;

            // Screen strips are numbered 1 to 16 per channel view, and each is bound to the
            // surface strip that view maps it to, so switch keys always run 1 to 16.
            for (var i = 1; i <= 16; i++)
            {
                var translatedSwitchRegular = UISizes.ScreenStripToSurfaceStrip(i, channelViewNumber);
                var func = new PathLockedSwitch("PathLockFunctions.PathLockedSwitchFunc", AssignerRegularity.PhysicalSurface, translatedSwitchRegular, 0, this);
                Switches.Add(i, func);
            }

            PathLockManager.Instance.OnPathLockEvent += OnPathLockChanged;
        }

        /// <summary>
        /// The pathlock switches by their screen strip
        /// </summary>
        private Dictionary<int, PathLockedSwitch> Switches = new Dictionary<int, PathLockedSwitch>();

        /// <summary>
        /// Caches the regularity and regular shown on each screen strip.
        /// </summary>
        private Dictionary<int, RegularAndRegularity> StripsByScreenStrip = new Dictionary<int, RegularAndRegularity>();

        /// <summary>
        /// A pathlock channel manager listens to strip locks, and maintains this bay for it's all channel views.
        /// </summary>
        private int m_viewedBayRegular;

        /// <summary>
        /// Translates the global surface strip regular to the screen strip
        /// </summary>
        private int GetScreenStripFromSurfaceStrip(int surfaceStripRegular)
        {
            // Wraps a global surface strip into a 1-based position within a block of 16; for
            // example, with a minimum of 1, strip 35 gives (35 - 1) % 16 + 1 = 3.
            var screenStrip = (surfaceStripRegular - AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface)) % 16 + 1;
            PriroraAssert.Assert(screenStrip >= 1);
            PriroraAssert.Assert(screenStrip <= 16);
            return screenStrip;
        }

        /// <summary>
        /// Responds to an event fired when a strip state changes.
        /// </summary>
        /// <param name="stripRegular">The 1 based strip index</param>
        /// <param name="isLocked">Whether the strip is locked or not</param>
        private void OnPathLockChanged(int stripRegular, bool isLocked)
        {
            PriroraAssert.Assert(stripRegular >= AssignerRegularityHelper.Min(AssignerRegularity.PhysicalSurface));
            PriroraAssert.Assert(stripRegular <= AssignerRegularityHelper.Max(AssignerRegularity.PhysicalSurface));

            s_trace.TraceEvent(TraceEventType.Information, 0, "PathLockManager told us that strip {0} was {1}", stripRegular, isLocked);

            // Lock events arrive for every strip on the surface, so only those on the bay this
            // view currently shows are allowed to move a switch.
            if (PathLockManager.GetBayRegularFromStripRegular(stripRegular) != m_viewedBayRegular)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Ignoring strip {0} because we're showing bay  {1}", stripRegular, m_viewedBayRegular);
                return;
            }

            var func = GetScreenStripFromSurfaceStrip(stripRegular);

            if (Switches.ContainsKey(func))
            {
                Switches[func].SetLockState(isLocked);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to find gui strip {0} in the dictionary of switches", func);
            }
        }

        /// <summary>
        /// Changes the input of a given pathlock switch. This either locks the pathlock switch to a panel, or unlocks it.
        /// </summary>
        /// <param name="surfaceStripRegular">The switch</param>
        /// <param name="isLocked">Whether the switch should be locked or not.</param>
        public void SwitchInput(int surfaceStripRegular, bool isLocked)
        {
            // Not the right time - wait until we're up and running before continuing.
            if (m_viewedBayRegular == -1)
            {
                return;
            }

            // The strip index into the GUI
            var screenStripIndex = UISizes.SurfaceStripToScreenStrip(surfaceStripRegular, out var _);

            // The strip index of the tile addressed by the GUI at the moment
            var physicalScreenStripIndex = screenStripIndex + PathLockManager.GetStripOffsetFromBayRegular(m_viewedBayRegular);

            var hasStrip = StripsByScreenStrip.ContainsKey(screenStripIndex);

            // A lock press on a screen strip with no cached path, such as one never filled because
            // it showed spilled contents, is turned into an unlock, so a strip is never locked to
            // an unknown path.
            if (!isLocked || !hasStrip)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Switch {0} ({1}) showing strip {2} is being unlocked.", screenStripIndex, surfaceStripRegular, physicalScreenStripIndex);
                PathLockManager.Instance.UnlockStrip(physicalScreenStripIndex);
            }
            else
            {
                var stripLayerAddress = StripsByScreenStrip[screenStripIndex];
                s_trace.TraceEvent(TraceEventType.Information, 0, "Switch {0} ({1}) showing strip {2} is being locked to {3} {4}", screenStripIndex, surfaceStripRegular, physicalScreenStripIndex, stripLayerAddress.Regularity, stripLayerAddress.Regular);
                PathLockManager.Instance.LockStripToPath(physicalScreenStripIndex, stripLayerAddress.Regularity, stripLayerAddress.Regular);
            }
        }

        /// <summary>
        /// Refreshes the switches when the bank changes
        /// </summary>
        /// <param name="stripRegular">The 1-based 1-panel strip number of the BankGroupAssigner</param>
        private void HandleBankChanged(int stripRegular)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, @"bank changed. ");
            UpdateSwitches();
        }

        /// <summary>
        /// Refreshes the switches when the layer changes
        /// </summary>
        /// <param name="stripRegular">The 1-based index of the new layer. If the assigner is connected to a BankGroup
        /// then this indexes into the bank</param>
        /// <param name="syncArgs">The sync argument of the layer change</param>
        private void HandleLayerChanged(int stripRegular, int syncArgs)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, @"layer changed. ");
            UpdateSwitches();
        }

        /// <summary>
        /// Performs the common gui updates for strip or spill bank assignment changes
        /// </summary>
        private void UpdateSwitches()
        {
            // The viewed bay is refreshed on every bank or layer change, before the range test, so
            // a later lock event is filtered against the bay now on screen.
            m_viewedBayRegular = LayerManager.Instance.AttachPlugin(m_bankGroupAssigner.LayerName);
            s_trace.TraceEvent(TraceEventType.Information, 0, "Gui Changed for bay {0} name {1} index {2}", m_viewedBayRegular, m_bankGroupAssigner.LayerName, m_bankGroupAssigner.LayerIndex);

            // Only bays in the BayGroup range carry user layers that can be locked; any other
            // value, including -1, turns all 16 switches invalid and unlocked.
            if (m_viewedBayRegular >= AssignerRegularityHelper.Min(AssignerRegularity.BayGroup) && m_viewedBayRegular <= AssignerRegularityHelper.Max(AssignerRegularity.BayGroup))
            {
                var layer = LayerManager.Instance.GetLayer(m_bankGroupAssigner.LayerName);
                var spillingLayer = m_bankGroupAssigner.Layer as SpillingLayer;
                var isSpilled = spillingLayer != null;

                var offset = PathLockManager.GetStripOffsetFromBayRegular(m_viewedBayRegular);
                s_trace.TraceEvent(TraceEventType.Information, 0, "Found user layer on bay {0}, need to assign strips {1} to {2}", m_viewedBayRegular, offset + 1, offset + 16);

                for (var i = 1; i <= 16; i++)
                {
                    // LayerIndex is the first entry shown, so screen strip i shows entry
                    // LayerIndex + i - 1.
                    var layerIndex = m_bankGroupAssigner.LayerIndex + i - 1;

                    // Ok - if this is a spilled bay then we need to avoid
                    // pointing at the "slave" panels of the utility control (since
                    // there will be dead panels of BLACK and WSOD, which will create
                    // odd behaviours)
                    if (isSpilled && spillingLayer.IndexIsSpilledSlave(layerIndex))
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Switch {0} is showing spilled contents. Setting switch to invalid", i);
                        Switches[i].SetInputValidity(InputValidity.Invalid, true);
                        Switches[i].SetOutputValidity(OutputValidity.Invalid, true);
                        // StripsByScreenStrip drops its entry for a spilled slave strip, so a
                        // press on that switch unlocks instead of using an earlier view's path.
                        StripsByScreenStrip.Remove(i);
                        Switches[i].SetLockState(false);
                    }
                    else
                    {
                        Switches[i].SetInputValidity(InputValidity.Valid, true);
                        Switches[i].SetOutputValidity(OutputValidity.Valid, true);
                        // The cache is filled here so that SwitchInput can lock a strip to exactly
                        // the path shown on screen when the switch was pressed.
                        layer.GetRegular(layerIndex, out var regular, out var regularity);
                        StripsByScreenStrip[i] = new RegularAndRegularity(regularity, regular);

                        var physicalScreenStripIndex = offset + i;
                        var isLocked = PathLockManager.Instance.IsStripLocked(physicalScreenStripIndex);
                        Switches[i].SetLockState(isLocked);
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Switch {0} (strip: {1} layerindex: {2}) is showing {3} {4} locked {5}", i, physicalScreenStripIndex, layerIndex, regularity, regular, isLocked);
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Non user layer, setting lock switches to invalid");

                for (var i = 1; i <= 16; i++)
                {
                    Switches[i].SetInputValidity(InputValidity.Invalid, true);
                    Switches[i].SetOutputValidity(OutputValidity.Invalid, true);
                    Switches[i].SetLockState(false);
                }
            }
        }
    }
}
