// Written here: the adapter's timecode port (SyncCardAdapter's m_TimecodePort), which no file of the first commit
// holds. It is the sync card as a timecode port of 164's TimecodePortManager, under the name the adapter gives it.
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.SyncCardAdapterLib.Midi
{
    /// <summary>
    /// Passes the timecode the card sends once a frame to the timecode port manager's listeners, and the frame rate
    /// and source chosen there to the card.
    /// </summary>
    public sealed class TimecodePort : ITimecodePort
    {
        private readonly SyncCardAdapter adapter;
        private CFrameRate frameRate = CFrameRate.DefaultFrameRate;
        private TimecodeSourceNames currentSource = SyncCardConstants.DefaultTimecodeSource;
        private TimecodeDataEventArgs lastData;

        public TimecodePort(string name, SyncCardAdapter adapter)
        {
            PriroraAssert.Assert(adapter != null);
            this.adapter = adapter;
            TimecodePortName = name;
            TimecodePortUid = Singleton<TimecodePortManager>.Instance.RequestNewPortUid();
            Singleton<TimecodePortManager>.Instance.Add(this);
        }

        public int TimecodePortUid { get; }

        public string TimecodePortName { get; }

        public CFrameRate CurrentFrameRate => frameRate;

        // The card sends positions only, never an MMC locate.
        public bool LastTimecodeWasMmcLocate => false;

        public TimecodeSourceNames ValidSources => SyncCardConstants.SupportedSourceNames;

        /// <summary>Sent to the card; a source the card does not support, or one it refuses, is left unchanged.</summary>
        public TimecodeSourceNames CurrentSource
        {
            get => currentSource;
            set
            {
                if (value == currentSource || !ValidSources.HasFlag(value) || adapter.SyncCard?.SendTimecodeSource(value) != true)
                {
                    return;
                }
                currentSource = value;
                TimecodeSourceChanged?.Invoke(this, new TimecodeSourceValueEventArgs(this.BuildTimecodeSource()) { ValidFrameRates = FrameRatesAvailableInCurrentSource() });
            }
        }

        public event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;
        public event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;
        public event EventHandler<CFrameRate> FrameRateChanged;
        public event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged;
        public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged { add { } remove { } }

        public eFrameRate FrameRatesAvailableInCurrentSource() => frameRate.ToEnum();

        /// <summary>Asks the card to run at the rate; true when the card takes it.</summary>
        public bool TrySetFrameRate(CFrameRate requested)
        {
            return requested != null && adapter.SyncCard?.SendFrameRate(requested.ToEnum()) == true;
        }

        /// <summary>The card's timecode of one frame: a new frame rate is raised first, then the timecode.</summary>
        public void HandleTimecodeData(object sender, TimecodeDataEventArgs e)
        {
            lastData = e;
            if (e.FrameRate != null && !e.FrameRate.Equals(frameRate))
            {
                frameRate = e.FrameRate;
                FrameRateChanged?.Invoke(this, frameRate);
            }
            if (e.Timecode != null)
            {
                NewTimecodeValueArrived?.Invoke(this, new TimecodeInputEventArgs(e.Timecode));
                NewTimecodeValueWithFrameRateArrived?.Invoke(this, new TimecodeValueEventArgs(e.Timecode));
            }
        }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}Port \"{1}\" UID:{2} Source:{3} Rate:{4}", preamble, TimecodePortName, TimecodePortUid, currentSource, frameRate);
            Console.WriteLine(preamble + "Last timecode received: " + (lastData?.ToString() ?? "Nothing received"));
        }
    }
}
