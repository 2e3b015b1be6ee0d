/*
 * Keeps the details view switches of all channel view locations mutually exclusive. One switch
 * function is created per location, and all of them share a single press handler. A primary press
 * turns every other switch's display off, then lights the pressed one; a secondary press turns off
 * only the pressed one. A terminal command registered at construction flips a flag that lets the
 * handler skip the exclusion step, so several switches can stay lit at once.
 */
namespace PRIRORA.Frontpanel.Broadcast.Utils
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;
    using AssignerLib;
    using UtilsLib;
    using Severity;

    public class DetailsViewInterlockFunctions
    {
        // Properties

        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("DetailsViewInterlockFunctions", SourceLevels.Warning);

        /// <summary>
        /// One entry per channel view control location, filled once in the constructor and only
        /// read afterwards; the handler walks it to find the switches to turn off.
        /// </summary>
        private readonly List<EventSwitchAssignerFunction> interlockFunctions = new List<EventSwitchAssignerFunction>();
        /// <summary>
        /// Starts true, so interlocking is active until the terminal command is used.
        /// </summary>
        private bool _enabled = true;
        private bool InterlockEnabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        // Constructors
        public DetailsViewInterlockFunctions()
        {
            foreach(AssignerControlLocation controlLocation in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                // The application index of the location becomes the function's regular number,
                // which is the value the log messages print as sender.Regular.
                int index = AssignerControlLocationHelper.GetApplicationIndex(controlLocation);

                // Each function starts with its LED off and reports presses to OnValueChange. If
                // the location list is empty, no functions exist and the handler is never called.
                interlockFunctions.Add(
                    new EventSwitchAssignerFunction(
                        "InterlockDetailsView", 
                        AssignerRegularity.ApplicationLocation, 
                        index, 
                        0, 
                        LedStatus.Off, 
                        this.OnValueChange));
            }

            this.AddCmdTerminalCommand();
        }


        // Methods

        // Interlocked Switch needs to be on, then will turn off all others

        private void OnValueChange(EventSwitchAssignerFunction sender, SwitchValueEventArgs eventArgs)
        {
            if(eventArgs.SwitchValue == SwitchEventType.Primary)
            {
                // Target is ON
                s_log.TraceEvent(TraceEventType.Information, 0, "InterlockAction: Got ON for {0}. Switching OFF the others.", sender.Regular);

                // When interlocking is off this block is skipped: other lit switches keep their
                // state and only the sender is turned on.
                if(this.InterlockEnabled==true)
                {
                    foreach(EventSwitchAssignerFunction loopFunction in this.interlockFunctions)
                    {
                        // Skip the target (sender)
                        if(loopFunction != sender)
                        {
                            s_log.TraceEvent(TraceEventType.Information, 0, "InterlockAction: Switching off {0} in the loop.", loopFunction.Regular);
                            // Off is sent to every other switch even when it is already off. For
                            // example, with three locations, a press on the second sends Off to
                            // the first and third, then On to the second.
                            loopFunction.SendToDisplays(LedValueEventArgs.Off);
                        }
                    }

                    // Interlocking Completed
                }
                // Now switch on the target
                sender.SendToDisplays(LedValueEventArgs.On);
            }
            else if(eventArgs.SwitchValue == SwitchEventType.Secondary)
            {
                // Target is OFF
                s_log.TraceEvent(TraceEventType.Information, 0, "InterlockAction: Got OFF for {0}. Switching off just this.", sender.Regular);
                // Turning one switch off never touches the others, so afterwards every switch may
                // be off.
                sender.SendToDisplays(LedValueEventArgs.Off);
            }
            else
            {
                // Any switch value other than Primary or Secondary changes no display.
                s_log.TraceEvent(TraceEventType.Error, 0, "InterlockAction: Expecting On or Off only. No other stuff.");
            }
        }
        private void AddCmdTerminalCommand()
        {
            // Add Terminal Command to Disable/Enable Interlocking
            CmdLevel cmdLevel = new CmdLevel("DetailView",
                                             "Control the visibility of the Detail View from the terminal!");

            // The level is registered with the shared interpreter before the Interlock command is
            // added to it.
            Singleton<Interp>.Instance.AddCmd(cmdLevel);


            // Turn interlock on or off
            cmdLevel.AddCmd(new Cmd("Interlock", "Disable/Enable interlocking of Details View", this.ToggleInterlock));
        }

        // Toggle Interlock off or on
        void ToggleInterlock()
        {
            // Flipping the flag affects only later presses; switches already lit stay as they are.
            this.InterlockEnabled = !this.InterlockEnabled;
            System.Console.WriteLine(string.Format("Interlocking enabled set to {0}", this.InterlockEnabled));
        }
    }
}
