// Stand-in for the sync card's interface library: the card as the programs see it (what it receives, what it is
// sent). The card itself is hardware; 168's SyncCardManager is the one that drives it.
using System;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCardInterface
{
    public interface ISyncCard
    {
        bool SyncCardIsDetected { get; }

        event EventHandler<RawMidiDataEventArgs> RawMidiDataArrived;
        event EventHandler<GpiInputDataEventArgs> GpiInputDataArrived;
        event EventHandler<TimecodeDataEventArgs> TimecodeDataArrived;
        event EventHandler SyncCardDetected;

        bool SendMidiMessage(MidiMessage midiMessage);
        bool SendGpiOutputStates(GpioCollection gpiOutputStates);
        bool SendFrameRate(eFrameRate requestedFrameRate);
        bool SendTimecodeSource(TimecodeSourceNames timecodeSource);
    }
}
