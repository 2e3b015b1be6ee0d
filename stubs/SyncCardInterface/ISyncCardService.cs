// Stand-in for the sync card's interface library: the service contract by which the program holding the card
// (SyncCardClient) hands its input to the sync card service (SyncCardServer), and the callback by which the
// service sends output to the card.
using System.ServiceModel;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.SyncCardInterface
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ISyncCardServiceCallback))]
    public interface ISyncCardService : IDuplexKeepAlive
    {
        [OperationContract]
        int SyncCardServiceVersion();

        [OperationContract]
        void Subscribe(short surfaceId);

        [OperationContract]
        void RawMidiDataArrived(short surfaceId, RawMidiDataEventArgs rawMidiDataEventArgs);

        [OperationContract]
        void GpiInputDataArrived(short surfaceId, GpiInputDataEventArgs gpiInputDataEventArgs);

        [OperationContract]
        void TimecodeDataArrived(short surfaceId, TimecodeDataEventArgs timecodeDataEventArgs);

        [OperationContract]
        void SyncCardDetected(short surfaceId);
    }

    [ServiceContract]
    public interface ISyncCardServiceCallback : IKeepAlive
    {
        [OperationContract]
        int SyncCardServiceCallbackVersion();

        [OperationContract]
        bool SendMidiMessage(MidiMessage midiMessage);

        [OperationContract]
        bool SendGpiOutputStates(GpioCollection gpiOutputStates);

        [OperationContract]
        bool SendFrameRate(eFrameRate requestedFrameRate);

        [OperationContract]
        bool SendTimecodeSource(TimecodeSourceNames timecodeSource);
    }
}
