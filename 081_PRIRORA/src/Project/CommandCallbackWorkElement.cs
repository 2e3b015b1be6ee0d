using System.Diagnostics;
using System.Threading;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// Work element that does callack functions
    /// </summary>
    internal class CommandCallbackWorkElement : WorkElement
    {
        private static readonly SeverityTraceSource ts = new SeverityTraceSource("CommandCallbackWorkElement");

        private readonly CallbackOpType callbackType;

        private readonly ProxyClientDetails clientDetails;

        /// <summary>
        /// constructor for CommandCallbackWorkElement
        /// </summary>
        /// <param name="parent">parent work element</param>
        /// <param name="callbackType">type of callbacks to call</param>
        /// <param name="clientDetails">client the callbacks are called for</param>
        /// <param name="priority">thread priority</param>
        public CommandCallbackWorkElement(WorkElement parent, CallbackOpType callbackType, ProxyClientDetails clientDetails, ThreadPriority? priority=null)
            : base(parent, callbackType + " Callbacks for " + clientDetails.TagName, priority)
        {

            this.callbackType = callbackType;

            this.clientDetails = clientDetails;
        }

        /// <summary>
        /// Gets callback list for callbackType for client clientDetails from server and calls them
        /// </summary>
        protected override void DoTheWork()
        {
            var c = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Callbacks.GetCallbacks(this.callbackType);

            ts.TraceEvent(TraceEventType.Information, 0, "DoTheWork calling for client {0} callback type {1}", this.clientDetails.TagName, this.callbackType);

            c.ForEach(this.InvokeCallback);

        }

        private void InvokeCallback(IProjectCallback cb)
        {
            cb.DoCallback(this.clientDetails, this.callbackType);
        }

    }
}
