/*
 * Defines the serializable base class for requests that a proxy sends to a project client. Each
 * request also carries its own result back. A caller builds a subclass and fills InputData. The
 * receiving side then calls Execute, which applies the requested thread priority for the duration
 * of the call and runs the subclass's DoTheClientWork. Execute records the outcome in Status,
 * StatusString and ExceptionDetailsString instead of letting exceptions escape. Every subtype is
 * registered here with both a ProtoInclude tag and a KnownType, so protobuf-net and the data
 * contract serializer can rebuild the concrete type. The tags 101 to 112 identify subtypes in
 * serialized data, so an existing tag must keep its type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Data class used for all communication between client and proxy with reply
    /// Can be serialized with ProtoBuf over a network or in same process memory with no serialization
    /// </summary>
    [ProtoContract, DataContract]
    [ProtoInclude(101, typeof(ClearWorkRequest))]
    [ProtoInclude(102, typeof(GetItemsStatusWorkRequest))]
    [ProtoInclude(103, typeof(LoadWorkRequest))]
    [ProtoInclude(104, typeof(WaitForLoadCompletionWorkRequest))]
    [ProtoInclude(105, typeof(GetProjectItemsWorkRequest))]
    [ProtoInclude(106, typeof(SaveWorkRequest))]
    [ProtoInclude(107, typeof(CommandModeWorkRequest))]
    [ProtoInclude(108, typeof(CheckDataVersionWorkRequest))]
    [ProtoInclude(109, typeof(SafeShutdownWorkRequest))]
    [ProtoInclude(110, typeof(SetInteractiveGcModeWorkRequest))]
    [ProtoInclude(111, typeof(SetLowLatencyGcModeWorkRequest))]
    [ProtoInclude(112, typeof(WaitForSafeShutdownCompletionWorkRequest))]

    [KnownType(typeof(LoadWorkRequest))]
    [KnownType(typeof(ClearWorkRequest))]
    [KnownType(typeof(GetItemsStatusWorkRequest))]
    [KnownType(typeof(WaitForLoadCompletionWorkRequest))]
    [KnownType(typeof(GetProjectItemsWorkRequest))]
    [KnownType(typeof(SaveWorkRequest))]
    [KnownType(typeof(CommandModeWorkRequest))]
    [KnownType(typeof(CheckDataVersionWorkRequest))]
    [KnownType(typeof(SafeShutdownWorkRequest))]
    [KnownType(typeof(SetInteractiveGcModeWorkRequest))]
    [KnownType(typeof(SetLowLatencyGcModeWorkRequest))]
    [KnownType(typeof(WaitForSafeShutdownCompletionWorkRequest))]
    public abstract class ClientWorkRequest
    {
        /// <summary>
        /// Used by StatusTimeoutSeconds whenever SetCustomStatusTimeout has not been called.
        /// </summary>
        const double DefaultStatusTimeoutSec = 15.0;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ClientWorkRequest", SourceLevels.Error);

        /// <summary>
        /// Each subtype does its work against the client here; it may read InputData and add to
        /// OutputData, and a WorkRequestErrorException thrown here keeps its own message as
        /// StatusString.
        /// </summary>
        protected abstract void DoTheClientWork(IProjectClient client);                 // OutputData / project side pair Project body in event handler

        /// <summary>
        /// One generator shared by all instances supplies every RequestId.
        /// </summary>
        private static readonly Random s_randomId = new Random();

        /// <summary>
        /// Set from Random.Next at construction, so it lies between 0 and Int32.MaxValue - 1.
        /// </summary>
        [ProtoMember(1), DataMember]
        public int RequestId { get; private set; }

        [ProtoMember(2), DataMember]
        public RequestStatus Status { get; private set; }
        
        [ProtoMember(3), DataMember]
        public string Description { get; set; }

        [ProtoMember(4), DataMember]
        public string StatusString { get; set; }

        [ProtoMember(5), DataMember]
        public string ExceptionDetailsString { get; set; }

        [ProtoMember(6), DataMember]
        public string ProxyClientTagName { get; protected set; }

        [ProtoMember(7), DataMember]
        public List<WorkElementData> InputData { get; protected set; }

        [ProtoMember(8), DataMember]
        public List<WorkElementData> OutputData { get; protected set; }

        /// <summary>
        /// Null leaves the executing thread's priority untouched during Execute.
        /// </summary>
        [ProtoMember(9), DataMember]
        public ThreadPriority? Priority { get; set; }

        protected ClientWorkRequest(string proxyTagName)
        {
            RequestId = s_randomId.Next();
            ProxyClientTagName = proxyTagName;
            InputData = new List<WorkElementData>();
            OutputData = new List<WorkElementData>();
        }


        /// <summary>
        /// Leaves RequestId at 0 and ProxyClientTagName null until the serializer fills them, but
        /// creates both lists so they are never null after this constructor.
        /// </summary>
        protected ClientWorkRequest()       // needed for protobuf serialization
        {
            InputData = new List<WorkElementData>();
            OutputData = new List<WorkElementData>();
        }

        /// <summary>
        /// Has no ProtoMember or DataMember, so a custom timeout is not carried through
        /// serialization; unset gives 15.0 seconds, and after SetCustomStatusTimeout(30)
        /// StatusTimeoutSeconds returns 30.
        /// </summary>
        double? m_customStatusTimeout = null;
        public double StatusTimeoutSeconds { get { return m_customStatusTimeout ?? DefaultStatusTimeoutSec; } }
        public void SetCustomStatusTimeout( double timeout ) { m_customStatusTimeout = timeout; }

        /// <summary>
        /// Replaces OutputData with the given list reference rather than appending to it, and sets
        /// all three status fields in one call.
        /// </summary>
        public void UpdateResult(List<WorkElementData> outputData, RequestStatus status, string statusString, string exceptionString)
        {
            OutputData = outputData;
            Status = status;
            StatusString = statusString;
            ExceptionDetailsString = exceptionString;
        }

        /// <summary>
        /// Holds the thread's previous priority between SetExecutionThreadPriority and
        /// RestoreOriginalThreadPriority; stays null while Priority is null.
        /// </summary>
        ThreadPriority? m_originalThreadPriority = null;

        /// <summary>
        /// Never rethrows: any exception ends as ExecutedWithError with details naming
        /// ProxyClientTagName, and the finally block restores the thread priority even when the
        /// work fails.
        /// </summary>
        public void Execute(IProjectClient client)
        {
            try 
            {
                SetExecutionThreadPriority();
                DoTheClientWork(client);
                Status = RequestStatus.ExecutedOk;
            }
            catch (WorkRequestErrorException ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("Execute threw {0}", ex));
                StatusString = ex.Message;
                ExceptionDetailsString = string.Format("Exception details from client {0} : {1}", ProxyClientTagName, ex.ToString());
                Status = RequestStatus.ExecutedWithError;
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("Execute threw {0}", ex));
                // Exceptions other than WorkRequestErrorException get this fixed message; their
                // own text appears only in ExceptionDetailsString.
                StatusString = "Showfile command error.";
                ExceptionDetailsString = string.Format("Exception details from client {0} : {1}", ProxyClientTagName, ex.ToString());
                Status = RequestStatus.ExecutedWithError;
            }
            finally
            {
                RestoreOriginalThreadPriority();
            }
        }

        void SetExecutionThreadPriority()
        {
            if (Priority.HasValue)
            {
                // Saved before the change so the finally block in Execute can put the thread back.
                m_originalThreadPriority = Thread.CurrentThread.Priority;
                Thread.CurrentThread.Priority = Priority.Value;
                s_trace.TraceEvent(TraceEventType.Information, 0, "SetExecutionThreadPriority: Change priority to {0} (ARGS {1})", Priority.Value, this);
            }            
        }

        void RestoreOriginalThreadPriority()
        {
            if (m_originalThreadPriority.HasValue)
            {
                Thread.CurrentThread.Priority = m_originalThreadPriority.Value;
                s_trace.TraceEvent(TraceEventType.Information, 0, "RestoreOriginalThreadPriority (ARGS {0})", this);
            }

        }

        public override string ToString()
        {
            return string.Format("id={0} Description={1}",RequestId, Description);
        }

        public string ToDebugString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} Status={1} output data count={2}", Description, Status, OutputData.Count);
            return sb.ToString();
        }
    }
}
