/*
 * Backs a switch that has an LED. Commands from the view are queued on one action queue shared by
 * every instance, and each queued task sends press, on, off, pre-press or release values to
 * EventAssignerControl. m_ReleaseAwaited records when a press or pre-press has gone out without a
 * release, so that a ProcessDisconnectChanged event from the control can send the missing release.
 * Incoming LED values set the colour, LedStatus and two on states; flash signals from the shared
 * FlashThread then toggle only BoolLedState.
 */
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Input;
    using AssignerLib;
    using AttachedCommandBehavior;
    using DisplayUtils;
    using NetworkTypes;
    using Severity;

    /// <summary>
    /// Snappers based on this view model can be used to access an assignable control on a form
    /// (i.e. a control that supports press, press release and position commands).
    /// </summary>
    public class LedSwitchAssignerControlViewModel : AssignerControlViewModel, IHasBoolLedStateAndMainColour
    {
        private bool m_State;
        private bool m_DisplayState;
        private LedStatus m_Status;
        /// <summary>
        /// True between a PressOnly or PrePress and the next Release. The disconnect handler reads
        /// it to decide whether a release is owed.
        /// </summary>
        private bool m_ReleaseAwaited;

        // Queue on which the switch commands are transmitted.
        private static readonly PcActionQueue s_actionQueue = new PcActionQueue(ActionQueueName, new SeverityTraceSource(ActionQueueName, SourceLevels.Information, !ProcessUtil.IsInDesignMode), ThreadPriority.Normal);
        /// <summary>
        /// Because this is a const, its value is fixed at compile time, so the static queue field
        /// above can use it even though it is declared later.
        /// </summary>
        private const string ActionQueueName = nameof(LedSwitchAssignerControlViewModel) + ".Actions";

        /// <summary>
        /// Initializes a new instance of the <see cref="LedSwitchAssignerControlViewModel"/> class.
        /// </summary>
        public LedSwitchAssignerControlViewModel()
        {
            // The commands exist from construction, so a view can bind to them before any control
            // is built.
            this.SetupCommands();
        }

        public ICommand ActualOnCommand { get; private set; }

        public ICommand ActualOffCommand { get; private set; }

        public ICommand ActualPrePressCommand { get; private set; }

        public ICommand ActualPressCommand { get; private set; }

        public ICommand ActualPressOnlyCommand { get; private set; }

        public ICommand ActualReleaseCommand { get; private set; }

        /// <summary>
        /// Needs EventAssignerControl to exist. The handler attached here is the SendRelease
        /// overload that takes a sender and event arguments, not the public queued SendRelease.
        /// </summary>
        protected override void HandleAssignerControlBuilt()
        {
            // Subscribe to events for an assignable control.
            this.EventAssignerControl.ProcessDisconnectChanged += this.SendRelease;
            base.HandleAssignerControlBuilt();
        }

        public bool BoolLedState
        {
            get
            {
                return this.m_State;
            }

            set
            {
                // If the state hasn't really changed, don't raise the OnPropertyChanged event, because it may update the UI.
                if (value == this.m_State)
                {
                    return;
                }

                this.m_State = value;
                // BoolLedStateChanged is raised before PropertyChanged here, the reverse of the
                // order in the LED-only view model.
                this.OnBoolLedStateChanged();
                this.OnPropertyChanged(nameof(this.BoolLedState));
            }
        }

        /// <summary>
        /// Flash signals never touch this value, so it stays true through the off phases of a
        /// flashing LED while BoolLedState toggles.
        /// </summary>
        public bool BoolDisplayState
        {
            get
            {
                return this.m_DisplayState;
            }

            set
            {
                if (value == this.m_DisplayState)
                {
                    return;
                }

                this.m_DisplayState = value;
                this.OnPropertyChanged(nameof(this.BoolDisplayState));
            }
        }

        public LedStatus LedStatus
        {
            get
            {
                return this.m_Status;
            }

            set
            {
                if (value == this.m_Status)
                {
                    return;
                }

                this.m_Status = value;
                // As in the LED-only view model, steady and off statuses drop the flash
                // subscription, and flashing ones remove and re-add it so it is held once.
                // Unlisted statuses such as OnUserStore leave the subscription unchanged.
                switch (this.m_Status)
                {
                    case LedStatus.NotFlashing:
                    case LedStatus.NotFlashing_UserDefinedColour_1:
                    case LedStatus.NotFlashing_UserDefinedColour_2:
                    case LedStatus.Off:
                        Singleton<FlashThread>.Instance.Event -= this.ReceiveFlashSignal;
                        break;
                    case LedStatus.FlashOnOff:
                    case LedStatus.FlashOnOffFast:
                    case LedStatus.FlashOnOff_UserDefinedColour_1:
                    case LedStatus.FlashOnOffFast_UserDefinedColour_1:
                        Singleton<FlashThread>.Instance.Event -= this.ReceiveFlashSignal;
                        Singleton<FlashThread>.Instance.Event += this.ReceiveFlashSignal;
                        break;
                }

                this.OnPropertyChanged(nameof(this.LedStatus));
            }
        }

        /// <summary>
        /// Each command ignores its parameter and only calls the matching public Send method.
        /// </summary>
        private void SetupCommands()
        {
            this.ActualPressCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendPress();
                }
            };

            this.ActualPressOnlyCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendPressOnly();
                }
            };

            this.ActualOnCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendOn();
                }
            };

            this.ActualOffCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendOff();
                }
            };

            this.ActualReleaseCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendRelease();
                }
            };

            this.ActualPrePressCommand = new SimpleCommand
            {
                ExecuteDelegate = x =>
                {
                    this.SendPrePress();
                }
            };
        }

        public void SendPress()
        {
            // Press and Release are both sent within this single queued task.
            s_actionQueue.EnqueueTask(this.SendPressAndRelease);
        }

        public void SendPressOnly()
        {
            // Unlike SendPress, no Release follows. The release is left to SendRelease or to the
            // disconnect handler.
            s_actionQueue.EnqueueTask(this.SendPressOnlyAndRelease);
        }

        public void SendOn()
        {
            s_actionQueue.EnqueueTask(this.SendOnAndRelease);
        }

        public void SendOff()
        {
            s_actionQueue.EnqueueTask(this.SendOffAndRelease);
        }

        public void SendRelease()
        {
            s_actionQueue.EnqueueTask(this.ReallySendRelease);
        }

        public void SendPrePress()
        {
            // Like SendPressOnly, this leaves a release pending.
            s_actionQueue.EnqueueTask(this.SendPrePressAndNoRelease);
        }

        /// <summary>
        /// Runs on ProcessDisconnectChanged and sends directly rather than through the queue, and
        /// only while a press or pre-press is still waiting for its release.
        /// </summary>
        private void SendRelease(object sender, EventArgs e)
        {
            if (this.m_ReleaseAwaited)
            {
                this.EventAssignerControl.Send(SwitchValueEventArgs.Release);
                this.m_ReleaseAwaited = false;
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Invalid output turns off both states; LedStatus and colour keep their last values.
            if (e.OutputValid != OutputValidity.Valid)
            {
                this.BoolLedState = false;
                this.BoolDisplayState = false;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var led = e as LedValueEventArgs;
            // Only LedValueEventArgs updates the switch; other values are ignored.
            if (led != null)
            {
                var status = led.LedStatus;
                var colour = LedColour.GetDisplayColour(led.MainColour, this.BaseColour);
                this.MainColour = colour;
                // LedStatus is set first, so the flash subscription matches the new status before
                // the on states are computed. For example, valid output with FlashOnOff gives true
                // for both states, while Off or OnUserStore gives false.
                this.LedStatus = status;
                // No need to raise value changed event unless the LED's state has changed.
                this.BoolLedState = this.BoolDisplayState = this.OutputValid == OutputValidity.Valid &&
                                                            status != LedStatus.Off && this.LedStatus != LedStatus.OnUserStore;
            }
        }

        private void ReceiveFlashSignal(object sender, FlashDataEventArgs e)
        {
            this.UpdateUI(() =>
            {
                if (this.OutputValid == OutputValidity.Valid)
                {
                    // Normal flashing follows FlashOn and fast flashing follows FastFlashOn. Other
                    // statuses and invalid output leave the state alone.
                    if (this.LedStatus == LedStatus.FlashOnOff || this.LedStatus == LedStatus.FlashOnOff_UserDefinedColour_1)
                    {
                        this.BoolLedState = e.FlashOn;
                    }
                    else if (this.LedStatus == LedStatus.FlashOnOffFast || this.LedStatus == LedStatus.FlashOnOffFast_UserDefinedColour_1)
                    {
                        this.BoolLedState = e.FastFlashOn;
                    }
                }
            }, false);
        }

        #region SendAndRelease

        private void SendPressAndRelease()
        {
            // Each of these tasks does nothing while no control has been built.
            if (this.EventAssignerControl != null)
            {
                // The flag is true only while Press and Release are being sent, and it is false
                // again once both have gone out.
                this.m_ReleaseAwaited = true;
                this.EventAssignerControl.Send(SwitchValueEventArgs.Press);
                this.EventAssignerControl.Send(SwitchValueEventArgs.Release);
                this.m_ReleaseAwaited = false;
            }
        }

        private void SendPressOnlyAndRelease()
        {
            if (this.EventAssignerControl != null)
            {
                // Left true, so that a later queued release or a disconnect knows a release is
                // owed.
                this.m_ReleaseAwaited = true;
                this.EventAssignerControl.Send(SwitchValueEventArgs.Press);
            }
        }

        private void SendOnAndRelease()
        {
            if (this.EventAssignerControl != null)
            {
                this.EventAssignerControl.Send(SwitchValueEventArgs.On);
                this.EventAssignerControl.Send(SwitchValueEventArgs.Release);
                // On and Off are each followed by Release, which also clears any release still
                // pending from an earlier press.
                this.m_ReleaseAwaited = false;
            }
        }

        private void SendOffAndRelease()
        {
            if (this.EventAssignerControl != null)
            {
                this.EventAssignerControl.Send(SwitchValueEventArgs.Off);
                this.EventAssignerControl.Send(SwitchValueEventArgs.Release);
                this.m_ReleaseAwaited = false;
            }
        }

        private void ReallySendRelease()
        {
            if (this.EventAssignerControl != null)
            {
                this.EventAssignerControl.Send(SwitchValueEventArgs.Release);
                this.m_ReleaseAwaited = false;
            }
        }

        private void SendPrePressAndNoRelease()
        {
            if (this.EventAssignerControl != null)
            {
                this.EventAssignerControl.Send(SwitchValueEventArgs.PrePress);
                this.m_ReleaseAwaited = true;
            }
        }

        #endregion

        public event EventHandler BoolLedStateChanged;

        protected virtual void OnBoolLedStateChanged()
        {
            this.BoolLedStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
