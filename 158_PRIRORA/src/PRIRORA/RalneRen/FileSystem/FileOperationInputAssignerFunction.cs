/*
 * Routes file operation requests from an assigner input to a FileOperationsHandler subclass.
 * HandleRequest wraps the subclass's DoProcessRequest so that every failure is logged before it
 * propagates back to the caller of Input.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Commands;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.RalneRen.FileSystem
{
    public class FileOperationInputAssignerFunction : DisableableAssignerFunction
    {
        private readonly FileOperationsHandler m_handler;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileOperationInputAssignerFunction");

        public FileOperationInputAssignerFunction(string name,
                AssignerRegularity regularity, int regular,
                int index, FileOperationsHandler handler)
                : base(name, regularity, regular, index)
        {
            // A handler is required, because Input calls it without checking for null.
            PriroraAssert.Assert(handler != null);
            m_handler = handler;
        }

        protected override void Input(ValueEventArgs e)
        {
            // Any other value type is logged as an error and dropped.
            if (e is FileOperationRequestValueEventArgs operationArgs)
            {
                m_handler.HandleRequest(operationArgs.Request);
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Incorrect Input type.");
            }
        }
    }

    public abstract class FileOperationsHandler
    {
        /// <summary>
        /// Subclasses perform the operation here; exceptions they throw are logged by
        /// HandleRequest.
        /// </summary>
        protected abstract void DoProcessRequest(FileOperationRequest request);

        protected FileOperationsHandler()
        {
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FileOperationsHandler");

        public void HandleRequest(FileOperationRequest request)
        {
            try
            {
                DoProcessRequest(request);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "HandleRequest: failed with exception: {0}", ex);
                // A bare rethrow keeps the original stack trace, so the failure still reaches the
                // caller of Input after being logged.
                throw;
            }
        }
    }
}
