/*
 * Keeps the requested clock selection for the redundant and nonredundant clock levels and the
 * system sample rate, sends them to the DSP, and turns the DSP's clock status replies into
 * notifications. Callers go through SetClockSelect, which maps a SyncSource to a DSP source value,
 * then UpdateClockSelect, which merges the non-null fields into that level's ClockStateMachine and
 * calls SendClockSelect to build the message. Incoming ClockStatus responses reach
 * ClockStatusUpdated, which stores the actual state per redundancy rank in a ClockLayout and
 * pushes changes to SampleRateChanged subscribers and to the IClockSelectListener list for that
 * rank. m_lock guards the requested state and sample rate, m_eventLock guards listener
 * notification, and ResendMessages replays the stored requests on a given connection set.
 */
using PRIRORA.AudioEngineLib.Misc;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    // ClockControl class provides helper methods to control audio engines clock settings
    public class ClockControl
    {
        private static readonly SeverityTraceSource Severity = new SeverityTraceSource("ClockControl");

        /// <summary>
        /// Marks a sample rate that has not been set; ResendMessages skips the sample-rate message
        /// while m_SampleRate still holds this value.
        /// </summary>
        private const double UnknownSampleRate = -1;

        /// <summary>
        /// Sub-input sent when a blacklight source carries no MADI sub-input, and for every other
        /// source.
        /// </summary>
        public const uint NoSubInput = uint.MaxValue;
        /// <summary>
        /// Upper bound for the MADI-over-blacklight input reported to listeners; sub-inputs above
        /// int.MaxValue, such as NoSubInput, are clamped to it.
        /// </summary>
        public const int NoMadiOverBlacklightInput = int.MaxValue;

        /// <summary>
        /// Requested clock settings for ClockLevel.Redundant and ClockLevel.Nonredundant;
        /// SendClockSelect and ResendMessages read them.
        /// </summary>
        private readonly ClockStateMachine m_redundantClockServer;
        private readonly ClockStateMachine m_nonredundantClockServer;
        private readonly DspConnections m_connections;
        /// <summary>
        /// Last actual clock state reported by the DSP for the Main and Backup ranks;
        /// GetRedundantClock picks one.
        /// </summary>
        private readonly ClockLayout m_primaryClock;
        private readonly ClockLayout m_secondaryClock;
        /// <summary>
        /// Per clock level, whether the last SyncSource set was BliiMadi, which makes a blacklight
        /// selection carry a MADI sub-input.
        /// </summary>
        private readonly Dictionary<ClockLevel, bool> m_clockToMadiOverBlacklight;

        private SampleRateHandler m_SampleRateChanged;
        private double m_SampleRate = UnknownSampleRate;
        protected object m_lock = new object();
        private readonly object m_eventLock = new object();

        /// <summary>
        /// Listeners per rank; only Main and Backup keys exist, so indexing with any other rank
        /// throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<RedundancyRank, List<IClockSelectListener>> m_eventListeners = new Dictionary<RedundancyRank,List<IClockSelectListener>>
            {
                {RedundancyRank.Main, new List<IClockSelectListener>()},
                {RedundancyRank.Backup, new List<IClockSelectListener>()}
            };

        /// <summary>
        /// m_connections is assigned first because setting SampleRate below sends the rate on it
        /// straight away.
        /// </summary>
        internal ClockControl(DspConnections connectionsToSend, ISystemSampleRateProvider systemSampleRate)
        {
            m_connections = connectionsToSend;

            // Routes every ClockStatus response to ClockStatusUpdated.
            m_connections.RegisterHandler((ushort)DspMajorResponses.ClockStatus, new Connection.StubInfo(ClockStatusUpdated));

            // Get the System Sample Rate, and keep it updated
            systemSampleRate.CurrentSampleRateChanged += UpdateSampleRate;
            SampleRate = SampleRateHelper.Rate(systemSampleRate.CurrentSampleRate);

            // Create the server trees that contain the current Clock Source/Input settings
            m_redundantClockServer = new ClockStateMachine();
            m_nonredundantClockServer = new ClockStateMachine();
            m_primaryClock = new ClockLayout(RedundancyRank.Main);
            m_secondaryClock = new ClockLayout(RedundancyRank.Backup);
            m_clockToMadiOverBlacklight = new Dictionary<ClockLevel, bool>();
            // Starts every ClockLevel with no MADI sub-input, so the flag can be read for any
            // level before SetClockSelect has run.
            foreach (ClockLevel clockLevel in Enum.GetValues(typeof (ClockLevel)))
            {
                m_clockToMadiOverBlacklight[clockLevel] = false;
            }
        }

        /// <summary>
        /// Setting the rate stores it and sends it to the DSP immediately, even when the value is
        /// unchanged. SendSampleRate reads this property again while m_lock is held, which works
        /// because C# locks are re-entrant on the same thread.
        /// </summary>
        public double SampleRate
        {
            get
            {
                lock (m_lock)
                {
                    return m_SampleRate;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_SampleRate = value;
                    SendSampleRate(m_connections);
                }
            }
        }

        /// <summary>
        /// Handler for the provider's CurrentSampleRateChanged event; events whose sender is not an
        /// ISystemSampleRateProvider are ignored.
        /// </summary>
        private void UpdateSampleRate(object sender, EventArgs e)
        {
            ISystemSampleRateProvider srProvider = sender as ISystemSampleRateProvider;
            if (srProvider != null)
            {
                SampleRate = SampleRateHelper.Rate(srProvider.CurrentSampleRate);
            }
        }

        // Send Clock Select messages - works for both non-redundant and redundant systems
        public void Reclock()
        {
            SendClockSelect(ClockLevel.Redundant, m_connections);
        }

        /// <summary>
        /// Builds and sends one clock select message: the target depends on the level
        /// (ClockSettings for Redundant, ClockServerSettings for Nonredundant), and the payload is
        /// source, input and sub-input as int, int, uint. The input is taken from the stored field
        /// that matches the source; for example a stored MADI source with ClockMadiInput 3 sends
        /// source, 3, NoSubInput. Any other level throws InvalidOperationException before anything
        /// is sent.
        /// </summary>
        public void SendClockSelect(ClockLevel clockLevel, ISendsToConnections connectionsToSend)
        {
            TxMessage msg;
            ClockStateMachine clockServerTree;
            switch (clockLevel)
            {
                case ClockLevel.Redundant:
                    msg = TxMessage.Allocate((ushort)DspMinorTargets.ClockSettings, (ushort)DspMajorTargets.Dsp);
                    clockServerTree = m_redundantClockServer;
                    break;
                case ClockLevel.Nonredundant:
                    msg = TxMessage.Allocate((ushort)DspMinorTargets.ClockServerSettings, (ushort)DspMajorTargets.Dsp);
                    clockServerTree = m_nonredundantClockServer;
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Invalid ClockLevel: {0}", clockLevel));
            }

            // Defaults for sources not matched below: input 0 and no sub-input.
            int clockInput = 0;
            uint clockSubInput = NoSubInput;
            switch (clockServerTree.ClockSource)
            {
                case SyncSourceHelpers.DspClockSourceOcp:
                    clockInput = clockServerTree.ClockOcpInput;
                    break;
                case SyncSourceHelpers.DspClockSourceMadi:
                    clockInput = clockServerTree.ClockMadiInput;
                    break;
                case SyncSourceHelpers.DspClockSourceBlacklight:
                    clockInput = clockServerTree.ClockBlacklightInput;
                    // The sub-input is sent only when this level was last set to BliiMadi;
                    // otherwise a blacklight selection goes out with NoSubInput.
                    clockSubInput = m_clockToMadiOverBlacklight[clockLevel]
                        ? (uint) clockServerTree.MadiOnBlacklightInput
                        : NoSubInput;
                    break;
                case SyncSourceHelpers.DspClockSourceVideo:
                    clockInput = clockServerTree.ClockVideoFormat;
                    break;
                case SyncSourceHelpers.DspClockSourceInternal:
                    // On broadcast-family systems, word clock is sent as a video source with the
                    // legacy word-clock code as its input. This rewrites the stored source, so
                    // later sends see the video source. On other systems the input stays 0.
                    if (Options.Options.IsBroadcastFamily)
                    {
                        clockServerTree.ClockSource = SyncSourceHelpers.DspClockSourceVideo;
                        clockInput = (int)LegacySyncSource.SYNC_INT_WC;
                    }
                    break;
                // Same rewrite as the internal case, but with the external word-clock code as the
                // input.
                case SyncSourceHelpers.DspClockSourceWordClock:
                    if (Options.Options.IsBroadcastFamily)
                    {
                        clockServerTree.ClockSource = SyncSourceHelpers.DspClockSourceVideo;
                        clockInput = (int)LegacySyncSource.SYNC_EXT_WC;
                    }
                    break;
            }

            // Writes the possibly rewritten source, so the message and the stored state agree.
            msg.AddInt(clockServerTree.ClockSource);
            Severity.TraceEvent(TraceEventType.Information, 0,  "tx Requested {0} Clock Source: {1}", clockLevel, clockServerTree.ClockSource);
            msg.AddInt(clockInput);
            Severity.TraceEvent(TraceEventType.Information, 0, "tx Requested {0} Clock Input: {1}", clockLevel, clockInput);
            msg.AddUInt(clockSubInput);
            Severity.TraceEvent(TraceEventType.Information, 0, "tx Requested {0} Clock Subinput: {1}", clockLevel, clockSubInput);
            connectionsToSend.SendMessage(msg);
        }

        /// <summary>
        /// Merges the given fields into the level's requested state, leaving the field of every
        /// null argument unchanged, then sends the full selection. For example, passing only
        /// madiInput 2 keeps the stored source and other inputs and resends them with MADI input 2.
        /// The send happens inside m_lock so the state read by SendClockSelect cannot change
        /// mid-message.
        /// </summary>
        internal void UpdateClockSelect(ClockLevel clockLevel,
            int? clockSource = null,
            int? madiInput = null,
            int? blacklightInput = null,
            int? ocpInput = null,
            int? madiOnBlacklightInput = null,
            int? videoFormat = null)
        {
            lock (m_lock)
            {
                ClockStateMachine clockServerTree;
                switch (clockLevel)
                {
                    case ClockLevel.Redundant:
                        clockServerTree = m_redundantClockServer;
                        break;
                    case ClockLevel.Nonredundant:
                        clockServerTree = m_nonredundantClockServer;
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("Invalid ClockLevel: {0}", clockLevel));
                }
                if (clockSource != null)
                {
                    clockServerTree.ClockSource = clockSource.Value;
                }
                if (madiInput != null)
                {
                    clockServerTree.ClockMadiInput = madiInput.Value;
                }
                if (blacklightInput != null)
                {
                    clockServerTree.ClockBlacklightInput = blacklightInput.Value;
                }
                if (ocpInput != null)
                {
                    clockServerTree.ClockOcpInput = ocpInput.Value;
                }
                if (madiOnBlacklightInput != null)
                {
                    clockServerTree.MadiOnBlacklightInput = madiOnBlacklightInput.Value;
                }
                if (videoFormat != null)
                {
                    clockServerTree.ClockVideoFormat = videoFormat.Value;
                }

                SendClockSelect(clockLevel, m_connections);
            }
        }

        /// <summary>
        /// Takes a SyncSource instead of a DSP source value. BliiMadi is recorded in
        /// m_clockToMadiOverBlacklight and then converted as Blii, since only the sub-input tells
        /// them apart. When the conversion fails the error is traced, the stored source is left as
        /// it was, and the other given inputs are still applied and sent.
        /// </summary>
        public void SetClockSelect(ClockLevel clockLevel, 
            SyncSource? syncSource = null,
            int? zeroBasedMadiInput = null,
            int? zeroBasedBlacklightInput = null,
            int? zeroBasedOcpInput = null,
            int? zeroBasedMadiOnBlacklightInput = null,
            int? zeroBasedVideoFormat = null)
        {
            int? dspClockSource = null;
            // The flag changes only when a source is given; a call that sets only inputs keeps the
            // previous choice.
            m_clockToMadiOverBlacklight[clockLevel] = syncSource.HasValue ? syncSource == SyncSource.BliiMadi : m_clockToMadiOverBlacklight[clockLevel];

            if (syncSource.HasValue)
            {
                if (syncSource.Value.Equals(SyncSource.BliiMadi))
                {
                    syncSource = SyncSource.Blii;
                }

                int clockSourceToSend;
                if (SyncSourceHelpers.TryConvertToDsp(syncSource.Value, out clockSourceToSend))
                {
                    dspClockSource = clockSourceToSend;
                }
                else
                {
                    Severity.TraceEvent(TraceEventType.Error, 0, "Failed to find DSP value to send for sync source {0}", syncSource.Value);
                }
            }

            UpdateClockSelect(clockLevel, dspClockSource, zeroBasedMadiInput, zeroBasedBlacklightInput, zeroBasedOcpInput, zeroBasedMadiOnBlacklightInput, zeroBasedVideoFormat);
        }

        /// <summary>
        /// Sends the current rate as a double to the DSP sample-rate target on the given
        /// connections.
        /// </summary>
        public void SendSampleRate(ISendsToConnections connectionsToSend)
        {
            TxMessage msg = TxMessage.Allocate((ushort) DspMinorTargets.SampleRate, (ushort) DspMajorTargets.Dsp);
            msg.AddDouble(SampleRate);
            connectionsToSend.SendMessage(msg);
        }

        /// <summary>
        /// Replays the stored requests under m_lock: each clock level is sent only if it has a
        /// source and, for MADI, blacklight, OCP or video, the matching input has been set.
        /// Internal and word-clock sources need no input. The sample rate is sent last.
        /// </summary>
        public void ResendMessages(ISendsToConnections connectionsForResend)
        {
            lock (m_lock)
            {
                // Send clock select messages if it will result in the clock source changing
                if (m_redundantClockServer.HasClockSource
                    && (m_redundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceMadi || m_redundantClockServer.HasClockMadiInput)
                    && (m_redundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceBlacklight || m_redundantClockServer.HasClockBlacklightInput)
                    && (m_redundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceOcp || m_redundantClockServer.HasClockOcpInput)
                    && (m_redundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceVideo || m_redundantClockServer.HasClockVideoFormat))
                {
                    SendClockSelect(ClockLevel.Redundant, connectionsForResend);
                }

                // Send clock select messages if it will result in the clock source changing
                if (m_nonredundantClockServer.HasClockSource
                    && (m_nonredundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceMadi || m_nonredundantClockServer.HasClockMadiInput)
                    && (m_nonredundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceBlacklight || m_nonredundantClockServer.HasClockBlacklightInput)
                    && (m_nonredundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceOcp || m_nonredundantClockServer.HasClockOcpInput)
                    && (m_nonredundantClockServer.ClockSource != SyncSourceHelpers.DspClockSourceVideo || m_nonredundantClockServer.HasClockVideoFormat))
                {
                    SendClockSelect(ClockLevel.Nonredundant, connectionsForResend);
                }

                if (SampleRate != UnknownSampleRate) // Hasn't been set yet or properly read from DSP
                {
                    SendSampleRate(connectionsForResend);
                }
            }
        }

        /// <summary>
        /// Adds the listener for the rank and at once pushes the current actual clock state for
        /// that rank, so a new listener does not wait for the next DSP status change. Every
        /// listener already registered on that rank receives this push again. A null listener fails
        /// the assert.
        /// </summary>
        public void AddClockSelectListener(IClockSelectListener listener, RedundancyRank rank)
        {
            PriroraAssert.Assert(listener != null);
            lock (m_eventLock)
            {
                m_eventListeners[rank].Add(listener);
                HandleClockSelectDataChanged(rank);
            }
        }

        /// <summary>
        /// Reports the stored actual sample rate for the rank to SampleRateChanged subscribers;
        /// nothing is raised while that rank has no rate stored.
        /// </summary>
        private void HandleSampleDataChanged(RedundancyRank rank)
        {
            lock (m_eventLock)
            {
                double? sampleRate = GetRedundantClock(rank).ActualSampleRate;
                if (sampleRate != null)
                {
                    SampleRateChangedDelegate(new SampleRateData((double) sampleRate));
                }
            }
        }

        public delegate void SampleRateHandler(SampleRateData sampleRateData);

        /// <summary>
        /// Add and remove use no lock: each retries Delegate.Combine or Delegate.Remove until
        /// CompareExchange confirms no other thread replaced m_SampleRateChanged in between, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        public event SampleRateHandler SampleRateChanged
        {
            add
            {
                SampleRateHandler prevHandler = m_SampleRateChanged;
                SampleRateHandler currHandler;
                do
                {
                    currHandler = prevHandler;
                    SampleRateHandler newHandler = (SampleRateHandler)Delegate.Combine(currHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_SampleRateChanged, newHandler, currHandler);
                } while (prevHandler != currHandler);
            }
            remove
            {
                SampleRateHandler prevHandler = m_SampleRateChanged;
                SampleRateHandler currHandler;
                do
                {
                    currHandler = prevHandler;
                    SampleRateHandler newHandler = (SampleRateHandler)Delegate.Remove(currHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_SampleRateChanged, newHandler, currHandler);
                } while (prevHandler != currHandler);
            }
        }

        /// <summary>
        /// Copies the delegate to a local first, so a concurrent remove between the null check and
        /// the call cannot leave a null to invoke.
        /// </summary>
        private void SampleRateChangedDelegate(SampleRateData sampleRateData)
        {
            SampleRateHandler handler = m_SampleRateChanged;
            if (handler != null)
            {
                handler(sampleRateData);
            }
        }

        public interface IClockSelectListener
        {
            void PushedClockSelectHandler(ClockSelectData pushedClockSelectData);
        }

        /// <summary>
        /// Carries an actual sample rate reported by the DSP; the rate can only be set through the
        /// constructor.
        /// </summary>
        public class SampleRateData
        {
            private double m_ActualSampleRate;

            public SampleRateData(double sampleRate)
            {
                ActualSampleRate = sampleRate;
            }

            public double ActualSampleRate
            {
                get { return m_ActualSampleRate; }
                private set { m_ActualSampleRate = value; }
            }
        }

        /// <summary>
        /// Turns the stored actual state for a rank into ClockSelectData for each listener of that
        /// rank, but only once both source and input are known. The actual input goes into the
        /// field matching the source and the others get 0; for example source MADI with input 4
        /// gives madiInput 4 and OCP, blacklight and video 0. A sub-input above int.MaxValue is
        /// clamped, so NoSubInput (4294967295) becomes 2147483647, and a null sub-input becomes 0.
        /// </summary>
        private void HandleClockSelectDataChanged(RedundancyRank rank)
        {
            lock (m_eventLock)
            {
                ClockLayout redundantClock = GetRedundantClock(rank);
                int? actualClockSource = redundantClock.ActualClockSource;
                int? actualClockInput = redundantClock.ActualClockInput;
                uint? actualClockSubInput = redundantClock.ActualClockSubInput;

                if (m_eventListeners[rank].Any() && actualClockSource != null && actualClockInput != null)
                {
                    int madiInput = actualClockSource == SyncSourceHelpers.DspClockSourceMadi ? (int) actualClockInput : 0;
                    int ocpInput = actualClockSource == SyncSourceHelpers.DspClockSourceOcp ? (int) actualClockInput : 0;
                    int blacklightInput = actualClockSource == SyncSourceHelpers.DspClockSourceBlacklight ? (int) actualClockInput : 0;
                    int videoFormat = actualClockSource == SyncSourceHelpers.DspClockSourceVideo ? (int) actualClockInput : 0;
                    int madiOverBlacklightInput = 0;
                    if (actualClockSubInput != null)
                    {
                        madiOverBlacklightInput = actualClockSubInput > NoMadiOverBlacklightInput
                                ? NoMadiOverBlacklightInput
                                : (int) actualClockSubInput;
                    }

                    foreach (IClockSelectListener listener in m_eventListeners[rank])
                    {
                        listener.PushedClockSelectHandler(new ClockSelectData(
                            (int)actualClockSource,
                            madiInput,
                            ocpInput,
                            blacklightInput,
                            madiOverBlacklightInput,
                            videoFormat,
                            SyncSource.BliiMadi));
                    }
                }
            }
        }

        /// <summary>
        /// Parses a ClockStatus response; the fields must be read in this order: sample rate,
        /// required source, input and sub-input, then actual source, input and sub-input. The
        /// required values are only traced. The rank carried by the message selects which
        /// ClockLayout is updated.
        /// </summary>
        private void ClockStatusUpdated(RxMessage info)
        {
            double actualSampleRate = info.ReadDouble();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Actual Sample Rate: {0}", actualSampleRate);

            int requiredClockSource = info.ReadInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Required Clock Source: {0}", requiredClockSource);
            int requiredClockInput = info.ReadInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Required Clock Input: {0}", requiredClockInput);
            uint requiredClockSubInput = info.ReadUInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Required Clock Subinput: {0}", requiredClockSubInput);

            int actualClockSource = info.ReadInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Actual Clock Source: {0}", actualClockSource);
            int actualClockInput = info.ReadInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Actual Clock Input: {0}", actualClockInput);
            uint actualClockSubInput = info.ReadUInt();
            Severity.TraceEvent(TraceEventType.Information, 0, "rx Actual Clock Subinput: {0}", actualClockSubInput);

            ClockLayout redundantClock = GetRedundantClock(info.ResolveMenuItem.DspRedundancyRank);

            // A rate is stored and announced only when it differs from the one last stored for
            // this rank.
            if (actualSampleRate != redundantClock.ActualSampleRate)
            {
                redundantClock.ActualSampleRate = actualSampleRate;
                HandleSampleDataChanged(redundantClock.RedundancyRank);
            }

            // Stops here when nothing changed. When the system cannot lock to MADI over
            // blacklight, the sub-input is left out of the comparison and stored as uint.MaxValue,
            // so a change in sub-input alone does not notify listeners.
            if (actualClockSource == redundantClock.ActualClockSource
                && actualClockInput == redundantClock.ActualClockInput
                && (!Options.Options.CanLockToMadiOverBlacklight || (actualClockSubInput == redundantClock.ActualClockSubInput)))
            {
                return;
            }

            redundantClock.ActualClockSource = actualClockSource;
            redundantClock.ActualClockInput = actualClockInput;
            redundantClock.ActualClockSubInput = Options.Options.CanLockToMadiOverBlacklight ? actualClockSubInput : uint.MaxValue;

            HandleClockSelectDataChanged(redundantClock.RedundancyRank);
        }

        /// <summary>
        /// Backup maps to the secondary layout; every other rank maps to the primary one.
        /// </summary>
        private ClockLayout GetRedundantClock(RedundancyRank rank)
        {
            return rank == RedundancyRank.Backup ? m_secondaryClock : m_primaryClock;
        }
    }
}
