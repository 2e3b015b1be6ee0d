/*
 * Collects status messages from anywhere in the program through a singleton, traces each one at a
 * level matched to its kind, and forwards it to an assignable network function. Until that
 * function receives a true input, every message is also kept in a queue capped at 100 entries,
 * with the oldest dropped and logged. That true input replays the queue and turns queuing off.
 * Initialise creates the function and registers the console commands; before it runs, messages are
 * queued but not sent anywhere.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;


namespace PRIRORA.StatusBarLib
{
    public class StatusBar : Singleton<StatusBar>
    {
        // Buffers messages until message connections have been established and the display is ready
        private readonly Queue<MsgEventArgs> m_MessageQueue = new Queue<MsgEventArgs>(MessageQueueMaxLength);
        
        /// <summary>
        /// Guards the queue for message senders, the replay and the ShowQueue command.
        /// </summary>
        private readonly object m_LockObject = new object();
        /// <summary>
        /// Starts true and is cleared by DisplayQueuedMessages, after which HandleMessage only
        /// forwards and no longer adds to the queue.
        /// </summary>
        private bool m_Queuing = true;
 
        public StatusBar() { }

        static readonly SeverityTraceSource sm_Log = new SeverityTraceSource("StatusBar", SourceLevels.Information);

        ///////////////////////////////////////////////////////////////////
        // The assignable function that receives messages to display in the status bar
        private StatusBar_AssignerFunction m_StatusBarAssignerFunction;

        public void Initialise(string name, AssignerRegularity regularity, int regular )
        {
            StatusBar.sm_Log.TraceEvent(TraceEventType.Verbose, 0, "Creating StatusBarAssignerFunction with name \"" + name + "\"");
            // Passes this instance so the nested function can reach the private
            // DisplayQueuedMessages when it gets a true input; the offset is always 0.
            m_StatusBarAssignerFunction = new StatusBar_AssignerFunction(this, name, regularity, regular, 0 );
            RegisterCommands();
        }

        #region Static Convenience Methods
        static public void SendMessage(MsgEventArgs msg)
        {
            StatusBar.Instance.HandleMessage(msg);
        }

        /////////////////////////////////////////////////////////
        // display an error message
        static public void SendErrorMessage(ErrorMsgEventArgs emsg)
        {
            StatusBar.Instance.HandleMessage(emsg);
        }

        #endregion

        // Maximum number of messages held in the message queue
        private const int MessageQueueMaxLength = 100;

        private void DisplayMessage(MsgEventArgs msg)
        {
            // Stays null until Initialise runs, so messages sent earlier survive only in the
            // queue.
            if (m_StatusBarAssignerFunction != null)
            {
                m_StatusBarAssignerFunction.AllSendMessage(msg);
                StatusBar.sm_Log.TraceEvent(TraceEventType.Verbose, 0, "StatusBar sending message {0}", msg.Message);
            }
        }

        private void HandleMessage(MsgEventArgs msg)
        {
            // Acknowledgements may carry blank text, while every other message must contain
            // non-whitespace text.
            if(!(msg is AcknowledgeMsgEventArgs))
                PriroraAssert.Assert(!string.IsNullOrEmpty(msg.Message) && !string.IsNullOrWhiteSpace(msg.Message), "Blank message supplied to StatusBar");

            // Debug messages are traced only in development mode, but they are still queued and
            // displayed like any other message.
            if (ProcessUtil.IsInDevelopmentMode || (!(msg is DebugMsgEventArgs) && !(msg is DebugErrorMsgEventArgs)))
            {
                TraceEventType traceEventType;
                // The first matching type check wins, so an ErrorMsgEventArgs is traced as Error
                // and any unlisted type as Information.
                if (msg is ErrorMsgEventArgs)
                    traceEventType = TraceEventType.Error;
                else if (msg is WarningMsgEventArgs)
                    traceEventType = TraceEventType.Warning;
                else if (msg is DebugMsgEventArgs)
                    traceEventType = TraceEventType.Verbose;
                else
                    traceEventType = TraceEventType.Information;
                StatusBar.sm_Log.TraceEvent(traceEventType, 0, "StatusBar got message {0}", msg.Message);
            }

            // Only buffer message before the GUI has started
            if (m_Queuing)
            {
                lock (m_LockObject)
                {
                    m_MessageQueue.Enqueue(msg);

                    // Cap the number of messages, kick the oldest one off the top AND log it
                    while (m_MessageQueue.Count > MessageQueueMaxLength)
                    {
                        MsgEventArgs m = m_MessageQueue.Dequeue();
                        StatusBar.sm_Log.TraceEvent(TraceEventType.Information, 0, "{0} exceeded, discarding message: {1}"
                            , nameof(MessageQueueMaxLength), m.Message);
                    }
                }
            }
            // Runs even while queuing, so a message is sent at once and is also kept for the later
            // replay.
            DisplayMessage(msg);
        }

        // Pull the messages off the queue and display them
        private void DisplayQueuedMessages()
        {
            StatusBar.sm_Log.TraceEvent(TraceEventType.Verbose, 0, "StatusBar sending all queued messages");
            lock (m_LockObject)
            {
                // Iterates without dequeuing, so the messages remain queued and the Resend command
                // can replay them again.
                foreach (MsgEventArgs msg in m_MessageQueue)
                    DisplayMessage(msg);
                // Cleared under the lock after the replay; later messages skip the queue entirely.
                m_Queuing = false;
            }
        }

        /////////////////////////////////////////////////////////
        // hook up some of the commands in this object
        private void RegisterCommands()
        {
            CmdLevel cmdLevel = Interp.Instance.FindOrAddLevel("StatusBar", "Status Bar commands");
            // The "mess" argument is required, while "time" is optional and names a display
            // duration.
            cmdLevel.AddCmd(new Cmd("Error", "<message> [time] Send an error message to the Status Bar", HandleErrorMessageCommand, new MandatoryArgument("mess", "An error message"), new OptionalArgument("time", "Time to display message for: Persistent, Short, Standard, Long")));
            cmdLevel.AddCmd(new Cmd("Spam", "Generate some spam status messages", TestCommand));
            cmdLevel.AddCmd(new Cmd("Resend", "Resends all the messages in the message queue", ResendCommand));
            cmdLevel.AddCmd(new Cmd("ShowQueue", "Display the queued messages", ShowQueueCommand));
        }
        private void ResendCommand()
        {
            Console.WriteLine("Resending message queue:");
            // Replays the whole queue and, as a side effect, ends queuing mode just like a true
            // network input.
            DisplayQueuedMessages();
        }
        private void ShowQueueCommand()
        {
            Console.WriteLine("Displaying message queue:");
            lock (m_LockObject)
            {
                foreach (MsgEventArgs e in m_MessageQueue)
                    Console.WriteLine("Message at " + e.Timestamp.ToLongTimeString() + " is '" + e.Message + "'");
            }
        }
        private void TestCommand()
        {
            // Code to stress test the status bar
            for (int i = 0; i < MessageQueueMaxLength; i++) // we test sending in bulk
            {
                // Sends exactly as many messages as the queue holds, so while queuing is on the
                // spam fills the queue and pushes out every earlier entry.
                SendMessage(new StatusMsgEventArgs(string.Format("Spam message number {0}", i), MsgAssignerArgs.StatusMessageDuration.Standard));
            }
        }
        private void HandleErrorMessageCommand(UserArgumentValues args)
        {
            string msg;
            args.GetValueForArgument("mess", out msg);
            // Without a "time" argument the error is shown for the Standard duration.
            if (args.ArgumentIsPresent("time"))
            {
                MsgAssignerArgs.StatusMessageDuration displayTime;
                // Parses the text into the StatusMessageDuration enum.
                args.GetEnumValueForArgument("time", out displayTime);
                SendMessage(new ErrorMsgEventArgs(msg, displayTime));
            }
            else
                SendMessage(new ErrorMsgEventArgs(msg, MsgAssignerArgs.StatusMessageDuration.Standard));
        }

        #region Assigner Function Class
        /// <summary>
        /// The assigner function that receives the network's ready signal and sends each message
        /// out to its assigned controls.
        /// </summary>
        class StatusBar_AssignerFunction : AssignerFunction
        {
            private readonly StatusBar statusBar;

            public StatusBar_AssignerFunction(StatusBar sbar, string n, AssignerRegularity r, int f, int o)
                : base(n, r, f, o)
            {
                statusBar = sbar;
            }

            protected override void Input(ValueEventArgs e)
            {
                BoolValueEventArgs evBool = e as BoolValueEventArgs;

                // Only a true boolean input triggers the replay; false values and other value
                // types are ignored.
                if (evBool != null && evBool.BoolValue)
                {
                    statusBar.DisplayQueuedMessages();
                }
            }

        }
        #endregion
    }   // end class StatusBar
}   // end namespace PRIRORA.StatusBarLib

namespace PRIRORA.StatusBarLib
{
    /// <summary>
    /// The constructor argument is accepted but not stored.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
