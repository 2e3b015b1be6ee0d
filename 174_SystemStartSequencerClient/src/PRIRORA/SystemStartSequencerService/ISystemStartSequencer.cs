using System.Collections.Generic;
using System.ServiceModel;

namespace PRIRORA.SystemStartSequencerService
{
    /// <summary>
    /// The system start sequencer's service (net.pipe://localhost/SSS/pipe): the programs it starts register by
    /// their App ID with every call, report their start and close progress, ping it, and ask it to start, stop,
    /// restart or dump other programs. It answers through <see cref="ISystemStartSequencerCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ISystemStartSequencerCallback))]
    public interface ISystemStartSequencer
    {
        [OperationContract]
        void Ping(string appId, bool is64BitProcess);

        [OperationContract]
        void PingGui(string appId);

        [OperationContract]
        void StartProgress(string appId, bool is64BitProcess, int percent);

        [OperationContract]
        void CloseProgress(string appId, bool is64BitProcess, int percent);

        [OperationContract]
        void FlagError(string appId, string ex);

        [OperationContract]
        void InformLocalInformationEndpoint(string appId, string localInformationEndpoint);

        [OperationContract]
        void RequestLocalEndpoints(string appId);

        [OperationContract]
        void InformStackDumping(string callingAppId, bool dumping);

        [OperationContract]
        void RequestGcDump(string appId);

        [OperationContract]
        void RequestCompleteStackDump();

        [OperationContract]
        void RequestExit(bool isRemote);

        [OperationContract]
        void RequestExitAndShutdown(bool isRemote);

        [OperationContract]
        void RequestRestart(string appIdToRestart, string reason);

        [OperationContract]
        void AddConnectedRemoteClient(string ipAddress, int slot);

        [OperationContract]
        void RemoveConnectedRemoteClient(string ipAddress);

        [OperationContract]
        void StartApp(string callingAppId, string appIdToStart, List<CommandLineArgAndActionPair> launchArgs);

        [OperationContract]
        void StopApp(string callingAppId, string appIdToStop);

        [OperationContract]
        void BringAppToFront(string callingAppId, string appIdToBringToFront);

        [OperationContract]
        void ModifyAppCommandLineArg(string callingAppId, string targetedAppId, string commandLineArg, CommandLineArgAction commandLineArgAction);

        [OperationContract]
        void ResetWindowAttributes(string callingAppId, string targetedAppId);
    }

    /// <summary>
    /// What the start sequencer calls back on a registered program. The calls are one way: the sequencer calls
    /// them from within its own (single threaded) operations and does not wait for the program.
    /// </summary>
    public interface ISystemStartSequencerCallback
    {
        [OperationContract(IsOneWay = true)]
        void Reply(string appName);

        [OperationContract(IsOneWay = true)]
        void Close();

        [OperationContract(IsOneWay = true)]
        void BeginClose();

        [OperationContract(IsOneWay = true)]
        void PrintStacktraceToLogfile();

        [OperationContract(IsOneWay = true)]
        void ForceGarbageCollection();

        [OperationContract(IsOneWay = true)]
        void TotalStartupProgress(int progressPercent);

        [OperationContract(IsOneWay = true)]
        void DetailedProgress(DetailedProgressEventArgs detailedProgressEventArgs);

        [OperationContract(IsOneWay = true)]
        void InformLocalEndpoints(List<string> localEndpoints);

        [OperationContract(IsOneWay = true)]
        void BringToFront();

        [OperationContract(IsOneWay = true)]
        void ResetWindowAttributes();
    }
}
