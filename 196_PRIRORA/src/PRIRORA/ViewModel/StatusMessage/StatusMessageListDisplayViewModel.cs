// ReSharper disable CheckNamespace
namespace PRIRORA.ViewModel.StatusMessage
// ReSharper restore CheckNamespace
{
    using System;
    using System.Diagnostics;

    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Status list shared across the process and reached through TheInstance. It can register
    /// itself, through a private assigner control, as the default user message display and then
    /// receive user messages.
    /// </summary>
    public class StatusMessageListDisplayViewModel : StatusMessageListViewModel, IUserMessageDisplay
    {
        private static StatusMessageListDisplayViewModel instanceCacheAndversionCache;
        private EventHandler statusWindowOpenedAndversionCache;

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("StatusBarListVM");

        private readonly AssignerControl displayAndversionCache = new StatusBarListReceivingControl("StatusBarListReceivingControl");

        private StatusMessageListDisplayViewModel()
        {
            // If an instance already exists, the constructor returns early and leaves this object
            // neither registered nor stored.
            if (instanceCacheAndversionCache != null)
            {
                return;
            }

            // Registers as the default message display only under the live family option;
            // otherwise the object still becomes the instance but is not registered.
            if (Options.Options.IsLiveFamily)
            {
                this.displayAndversionCache.SetDefaultMessageDisplay(this);
            }

            instanceCacheAndversionCache = this;
        }

        /// <summary>
        /// Creates the instance on the first read and returns the cached one after that.
        /// </summary>
        public static StatusMessageListDisplayViewModel TheInstance => instanceCacheAndversionCache
                                                                       ?? (instanceCacheAndversionCache = new StatusMessageListDisplayViewModel());

        void IUserMessageDisplay.DisplayUserMessage(MsgEventArgs eventArgs)
        {
            // Outside development mode, debug and debug error messages are dropped before they are
            // logged.
            if (!ProcessUtil.IsInDevelopmentMode)
            {
                if (eventArgs is DebugMsgEventArgs || eventArgs is DebugErrorMsgEventArgs)
                {
                    return;
                }
            }
            Log.TraceEvent(TraceEventType.Verbose, 0, "Status bar list adding to status list the message \"{0}\"", eventArgs.Message);
            // An acknowledge message points to an existing entry by id instead of adding a new
            // one; both paths make their change through UpdateUI.
            if (eventArgs is AcknowledgeMsgEventArgs confirmationEvent)
            {
                this.UpdateUI(() => this.AcknowledgePersistentMessage(confirmationEvent), false);
            }
            else
            {
                this.UpdateUI(() => this.AddNewMessage(new StatusMessageItemViewModel(eventArgs)), false);
            }

        }

        public event EventHandler StatusWindowOpened
        {
            add => this.statusWindowOpenedAndversionCache += value;

            remove => this.statusWindowOpenedAndversionCache -= value;
        }

        /// <summary>
        /// Raises StatusWindowOpened for any subscribers; with none it does nothing.
        /// </summary>
        public void OnStatusWindowOpened()
        {
            this.statusWindowOpenedAndversionCache?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Assigner control used only to register the default message display. Its Display and
        /// Prepare overrides are empty, so values and prepare events it receives are ignored.
        /// </summary>
        class StatusBarListReceivingControl : AssignerControl
        {
            public StatusBarListReceivingControl(string id)
                : base(id, AssignerRegularity.Message, 0, 0)
            {
            }

            public override void Display(ValueEventArgs e)
            {
            }

            public override void Prepare(PrepareEventArgs e)
            {
            }
        }
    }
}
