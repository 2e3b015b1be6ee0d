/*
 * Shows one status message at a time in the status bar, fed by user messages arriving through
 * IUserMessageDisplay. Each incoming message becomes a StatusMessageItemViewModel in a locked
 * queue. A message with zero duration also becomes the persistent message. UpdateStatusMessage
 * dequeues the next message when nothing is showing or when the persistent message is showing. A
 * one-second dispatcher timer counts lastUntilNextCheck down and then expires the current message
 * so the next one can replace it. The current message is identified by the hash of its text, with
 * -1 meaning none. Once the queue is empty, the persistent message stays on screen until it is
 * acknowledged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using PRIRORA.CmdInterp;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.StatusMessage
{
    /// <summary>
    /// View model that displays the current status message
    /// </summary>
    public class CurrentStatusMessageViewModel : AssignerControlViewModel, IUserMessageDisplay
    {
        #region Data
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("StatusBarVM", SourceLevels.Information);

        /// <summary>
        /// This is a number of one-second timer ticks. It is used when other messages are waiting,
        /// when a message's duration is zero or less, and as an upper clamp when a new message
        /// arrives.
        /// </summary>
        private const int LastUntilNextCheckFrequency = 3;

        private string statusBarText;
        private DispatcherTimer updateStatusMessagesTimer;

        private readonly Queue<StatusMessageItemViewModel> messageQueue = new Queue<StatusMessageItemViewModel>();
        /// <summary>
        /// Holds the text hashes of expired messages. They are looked up only for tracing when an
        /// acknowledgement arrives for a message that is no longer queued.
        /// </summary>
        private readonly HashSet<int> expiredMessageHashes = new HashSet<int>();
        /// <summary>
        /// Maps message Id to text for regular messages that have been shown, capped at 500 entries
        /// in UpdateStatusMessage. displayedPersistentMessages does the same for persistent
        /// messages.
        /// </summary>
        private readonly Dictionary<Guid, string> displayedMessages = new Dictionary<Guid, string>();
        private readonly Dictionary<Guid, string> displayedPersistentMessages = new Dictionary<Guid, string>();

        private int lastUntilNextCheck;
        /// <summary>
        /// Holds the text hash of the message on screen, or -1 when nothing is showing.
        /// UpdateStatusMessage relies on -1 to know it may show the next message.
        /// </summary>
        private int hashOfCurrentMessage;
        private MsgDisplayType displayType;
        private StatusMessageItemViewModel persistentMessage;

        /// <summary>
        /// This flag is static, so it applies to every instance. The SetDisplayEnabled console
        /// command sets it.
        /// </summary>
        private static bool shouldDisplayUserMessages = true;

        public event EventHandler<StatusMessageItemEventArgs> MessageQueued;
        #endregion

        #region Construction
        public CurrentStatusMessageViewModel()
        {
            statusBarText = "";
            DisplayType = MsgDisplayType.UnSet;
            lastUntilNextCheck = 0;
            hashOfCurrentMessage = -1;
            // Opening the status window clears the pending queue, so queued messages that were not
            // yet shown are dropped.
            StatusMessageListDisplayViewModel.TheInstance.StatusWindowOpened += EnableStatusBar;
        }

        /// <summary>
        /// Runs once per type and registers the IsDisplayEnabled and SetDisplayEnabled commands
        /// under the "StatusBar" interpreter level.
        /// </summary>
        static CurrentStatusMessageViewModel()
        {
            var level = Singleton<Interp>.Instance.FindOrAddLevel("StatusBar", "Status Bar commands");
            level.AddCmd(new Cmd("IsDisplayEnabled", "Shows whether the display is enabled.", CmdTest));
            level.AddCmd(new Cmd("SetDisplayEnabled", "<true|false> Enables/Disables the display.", CmdTest2, new MandatoryArgument("enabled", "true/false")));
        }

        #endregion

        #region AssignerBuilderViewModelBase implementation

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            if (EventAssignerControl == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Assigner control was null when handling prepare!");
                return;
            }

            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Informing StatusBarCombiner to re-send all existing messages");
            EventAssignerControl.Send(BoolValueEventArgs.True);
        }

        private void EnableStatusBar(object sender, EventArgs e)
        {
            lock (messageQueue)
            {
                messageQueue.Clear();
            }
        }

        #endregion

        #region AssignerControlViewModel implementation

        protected override void HandleAssignerControlBuilt()
        {
            if (EventAssignerControl != null)
            {
                EventAssignerControl.SetDefaultMessageDisplay(this);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Assigner control was null when creating status bar!");
            }

            // The timer is created but not started. UpdateStatusMessage starts it when a regular
            // message is shown and stops it when falling back to the persistent message. It is
            // bound to the application dispatcher, so ticks run on the UI thread.
            updateStatusMessagesTimer = new DispatcherTimer(DispatcherPriority.Background, Application.Current.Dispatcher)
            {
                Interval = new TimeSpan(0, 0, 1)
            };

            updateStatusMessagesTimer.Tick += UpdateStatusMessageTimer_Tick;
        }

        #endregion

        #region IUserMessageDisplay implementation
        void IUserMessageDisplay.DisplayUserMessage(MsgEventArgs userMessageEventArgs)
        {
            // This global switch is checked first, so a disabled display drops every message,
            // including acknowledgements.
            if (!shouldDisplayUserMessages) return;

            if (!ProcessUtil.IsInDevelopmentMode && (userMessageEventArgs is DebugMsgEventArgs || userMessageEventArgs is DebugErrorMsgEventArgs))
                return; 

            TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Status bar wants to display a user message \"{userMessageEventArgs.Message}\"");

            // The queueing and display work goes through UpdateUI, so the counters, queue and
            // bound properties change together in one callback.
            UpdateUI(() =>
            {
                string text = userMessageEventArgs.Message;
                if (text.IndexOf("sync source", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, $"Adding sync source message to update queue: {text}");
                }
                // Clamps the countdown so a long message gives way soon after another one arrives.
                // For example, a remaining count of 10 drops to 3, while 2 stays 2.
                lastUntilNextCheck = Math.Min(lastUntilNextCheck, LastUntilNextCheckFrequency);
                IncreaseCount(userMessageEventArgs);
                UpdateStatusMessage();
            }, false);
        }
        #endregion

        #region Public Properties
        public string StatusBarText
        {
            get { return statusBarText; }
            set
            {
                if (value == statusBarText) return;
                statusBarText = value;
                OnPropertyChanged(nameof(StatusBarText));
            }
        }

        public MsgDisplayType DisplayType
        {
            get { return displayType; }
            set
            {
                if (value == displayType) return;
                displayType = value;
                OnPropertyChanged(nameof(DisplayType));
            }
        }
        #endregion

        #region public methods

        public void AcknowledgeMessage()
        {
            // The persistent message is acknowledged only while it is the one on screen, detected
            // by matching text hash. The current message is expired in either case.
            if (persistentMessage != null && persistentMessage.Text.GetHashCode() == hashOfCurrentMessage)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "Acknowledging persistent message: {0}", persistentMessage.Text);
                persistentMessage.AcknowledgeEntry();
                persistentMessage = null;
            }

            CurrentMessageExpired();
        }

        public void CurrentMessageExpired()
        {
            // The hash is recorded before being reset to -1, so the -1 lets UpdateStatusMessage
            // pass its guard and show the next queued message.
            expiredMessageHashes.Add(hashOfCurrentMessage);
            hashOfCurrentMessage = -1;
            UpdateStatusMessage();
        }
        #endregion

        #region private methods
        private void IncreaseCount(MsgEventArgs e)
        {
            // Acknowledgements are never queued for display. They only mark existing items as
            // acknowledged.
            if (e is AcknowledgeMsgEventArgs)
            {
                AcknowledgeMessageItem(e);
                return;
            }

            StatusMessageItemViewModel statusMessageItemViewModel = new StatusMessageItemViewModel(e);
            statusMessageItemViewModel.MessageAcknowledged += MessageAcknowledged;

            // A zero duration marks the message as persistent and replaces any earlier persistent
            // reference. It is still enqueued, so it is first shown once as a regular message.
            if (statusMessageItemViewModel.DurationInSecs == 0)
            {
                persistentMessage = statusMessageItemViewModel;
            }

            lock (messageQueue)
            {
                messageQueue.Enqueue(statusMessageItemViewModel);
                OnMessageQueued(statusMessageItemViewModel);
            }
        }

        private void AcknowledgeMessageItem(MsgEventArgs e)
        {
            // Only messages still waiting in the queue are searched, by Id. The displayed-message
            // lookups below only write trace output.
            StatusMessageItemViewModel messageToAcknowledge = messageQueue.FirstOrDefault(m => m.Id.Equals(e.Id));
            
            if (messageToAcknowledge != null)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, $"Acknowledging message: {messageToAcknowledge.Text}");
                
                messageToAcknowledge.AcknowledgeEntry();
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, $"messageToAcknowledge == null");

                // if the message has already been displayed..
                if (displayedMessages.TryGetValue(e.Id, out string text))
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, $"displayedMessages contains message: {text}");

                    if (expiredMessageHashes.Contains(text.GetHashCode()))
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0, $"expiredHashes contains hash code for message: {text}");

                    }
                }
                else
                {
                    if (displayedPersistentMessages.TryGetValue(e.Id, out string persistentText))
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0, $"displayedPersistentMessages contains message: {persistentText}");

                        if (expiredMessageHashes.Contains(persistentText.GetHashCode()))
                        {
                            TraceSource.TraceEvent(TraceEventType.Information, 0, $"expiredHashes contains hash code for message: {persistentText}");
                        }
                    }
                }
            }

            // If the acknowledged persistent message is on screen, AcknowledgeMessage also expires
            // it so the next message shows. Otherwise the field is cleared before
            // AcknowledgeEntry. If MessageAcknowledged is raised for this item, it then finds no
            // persistent message and does not expire the current one.
            if (persistentMessage != null && persistentMessage.Id == e.Id)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, $"Attempting to acknowledge persistent message: {persistentMessage.Text}");
                if (persistentMessage.Text.GetHashCode() == hashOfCurrentMessage)
                {
                    AcknowledgeMessage();
                }
                else
                {
                    StatusMessageItemViewModel acknowledgedPersistent = persistentMessage;
                    persistentMessage = null;
                    acknowledgedPersistent.AcknowledgeEntry();
                }
            }
        }

        private void UpdateStatusMessageTimer_Tick(object sender, EventArgs e)
        {
            // Each tick spends one unit of the countdown. The message expires only on the first
            // tick after it reaches zero.
            if (lastUntilNextCheck > 0)
            {
                lastUntilNextCheck--;
                return;
            }

            // only display new messages when the current message has expired
            if (StatusBarText.GetHashCode() == hashOfCurrentMessage)
            {
                CurrentMessageExpired();
            }
        }

        private void SetNewStatusBarMessage(StatusMessageItemViewModel newMessage, bool isRegularMessage)
        {
            if (newMessage != null)
            {
                if (isRegularMessage)
                {
                    lock (messageQueue)
                    {
                        // The display time is chosen here. With two messages waiting it is 3
                        // ticks. With an empty queue and a 10-second duration it is 10 ticks. A
                        // duration of 0 gives 3 ticks.
                        lastUntilNextCheck = messageQueue.Count > 0 || newMessage.DurationInSecs <= 0
                            ? LastUntilNextCheckFrequency
                            : newMessage.DurationInSecs;
                    }
                }

                if (newMessage.Text.IndexOf("sync source", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Only messages containing "sync source" get this trace line, matching the
                    // trace in DisplayUserMessage.
                    TraceSource.TraceEvent(TraceEventType.Information, 0, $"Updating status bar text with {(isRegularMessage ? "regular" : "persistent")} message: {newMessage.Text}");
                }

                hashOfCurrentMessage = newMessage.Text.GetHashCode();
                StatusBarText = newMessage.Text;
                DisplayType = newMessage.DisplayType;
            }
            else
            {
                hashOfCurrentMessage = -1;
                StatusBarText = "";
                DisplayType = MsgDisplayType.UnSet;
            }
        }

        private void UpdateStatusMessage()
        {
            // While a regular message is showing, nothing replaces it. When the persistent message
            // is showing, queued messages are still shown in turn.
            if (hashOfCurrentMessage != -1 && (persistentMessage == null || persistentMessage.Text.GetHashCode() != hashOfCurrentMessage))
            {
                return;
            }

            StatusMessageItemViewModel message = null;
            lock (messageQueue)
            {
                if (messageQueue.Count > 0)
                {
                    message = messageQueue.Dequeue();
                }
            }

            SetNewStatusBarMessage(message, true);

            if (message != null)
            {
                // Once 500 Ids are stored, later messages are no longer recorded, and neither are
                // updates for existing Ids.
                if (displayedMessages.Count < 500)
                {
                    displayedMessages[message.Id] = message.Text;
                }
                updateStatusMessagesTimer.Start();
            }
            else if (persistentMessage != null)
            {
                // The timer is stopped because the persistent message has no countdown. Its hash
                // stays current, so the guard lets the next queued message replace it.
                updateStatusMessagesTimer.Stop();
                // Passing false leaves lastUntilNextCheck untouched. The earlier call with a null
                // message has already cleared the text and set the hash to -1 before this sets the
                // persistent one.
                SetNewStatusBarMessage(persistentMessage, false);
                if (displayedPersistentMessages.Count < 500)
                {
                    displayedPersistentMessages[persistentMessage.Id] = persistentMessage.Text;
                }
            }
        }

        private void MessageAcknowledged(object sender, EventArgs e)
        {
            if (!(sender is StatusMessageItemViewModel acknowledgedMessage))
            {
                return;
            }

            // Acknowledgements of regular items do not change the display. Only the current
            // persistent message reaches the expiry below.
            if (persistentMessage == null || acknowledgedMessage != persistentMessage)
            {
                return;
            }
            // DisplayType is copied from the acknowledged item before expiry.
            // CurrentMessageExpired may then overwrite it when it shows the next message or clears
            // the bar.
            DisplayType = acknowledgedMessage.DisplayType;
            
            persistentMessage = null;
            CurrentMessageExpired();
        }

        private void OnMessageQueued(StatusMessageItemViewModel statusMessageItemViewModel)
        {
            // The event is raised while messageQueue is locked, so handlers run inside that lock.
            MessageQueued?.Invoke(this, new StatusMessageItemEventArgs { MessageItem = statusMessageItemViewModel });
        }

        private static void CmdTest()
        {
            string enabledStr = shouldDisplayUserMessages ? "enabled" : "disabled";
            Console.WriteLine("Status bar display is " + enabledStr);
        }

        private static void CmdTest2(UserArgumentValues args)
        {
            // The parsed value goes straight into the static flag, and CmdTest then prints the
            // resulting state.
            args.GetBoolValueForArgument("enabled", out shouldDisplayUserMessages);
            CmdTest();
        }
        #endregion
    }
}
