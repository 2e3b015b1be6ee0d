using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.TalbeVik.InputActionLib;

namespace PRIRORA.TalbeVik.TimecodeLib
{
    public interface ITimecodePort
    {
        int TimecodePortUid { get; }

        string TimecodePortName { get; }


        CFrameRate CurrentFrameRate { get; }


        bool LastTimecodeWasMmcLocate { get; }

        /// <summary>
        /// Returns false when the frame rate is not applied.
        /// </summary>
        bool TrySetFrameRate(CFrameRate frameRate);

        event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;


        /// <summary>
        /// Raised alongside the timecode arrival, carrying the frame rate as well.
        /// </summary>
        event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived;


        event EventHandler<CFrameRate> FrameRateChanged;


        event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged;


        event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged;


        eFrameRate FrameRatesAvailableInCurrentSource();


        TimecodeSourceNames ValidSources { get; }

        /// <summary>
        /// Settable at runtime. ValidSources lists the sources this port accepts.
        /// </summary>
        TimecodeSourceNames CurrentSource { get; set; }
    }
}
