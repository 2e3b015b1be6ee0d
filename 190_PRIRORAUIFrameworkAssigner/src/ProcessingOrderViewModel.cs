/*
 * Holds a processing-order chain for binding and fills it from incoming
 * ProcessingOrderValueEventArgs. When the view executes ProcessingOrderChangedCommand, the current
 * chain is sent back through the assigner control. Editing is gated by IsUnlocked, which needs
 * both valid input and an unlock flag set through SetUnlockState. Both a flag change and an input
 * validity change raise notification for ProcOrderIsLocked.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using NetworkTypes;

    using PRIRORA.AssignerLib;

public class ProcessingOrderViewModel : AssignerControlViewModel, IUnlockable
    {
        private List<ProcessingOrderElement> processingOrderList;

        private bool isUnlocked;

        private System.Windows.Input.ICommand processingOrderChangedCommand;

        public ProcessingOrderViewModel ()
        {
            this.CreateCommands();
            // IsUnlocked depends on input validity, so the lock property must be renotified
            // whenever validity changes.
            this.InputValidityChanged += OnInputValidityChanged;
        }

        private void OnInputValidityChanged (object sender, EventArgs e)
        {
            this.OnPropertyChanged(() => this.ProcOrderIsLocked);
        }

        public ICommand ProcessingOrderChangedCommand
        {
            get
            {
                return this.processingOrderChangedCommand;
            }

            protected set
            {
                this.processingOrderChangedCommand = value;
            }
        }

        public List<ProcessingOrderElement> ProcessingOrderChain
        {
            get
            {
                return this.processingOrderList;
            }

            set
            {
                // Lists compare by reference here, so only a different list instance counts as a
                // change.
                if (Equals(value, this.processingOrderList))
                {
                    return;
                }

                this.processingOrderList = value;
                this.OnPropertyChanged(() => this.ProcessingOrderChain);
            }
        }

        private void CreateCommands ()
        {
            this.ProcessingOrderChangedCommand = new AttachedCommandBehavior.SimpleCommand { ExecuteDelegate = OnProcessingOrderChanged };
        }

        protected override void HandleDisplay (ValueEventArgs e)
        {
            var arrayModifierProcessingOrderValueEventArgs = e as ProcessingOrderValueEventArgs;
            if (arrayModifierProcessingOrderValueEventArgs != null)
            {
                // Copying into a new list always gives a new reference, so every display event
                // passes the equality check and notifies the view.
                var list = new List<ProcessingOrderElement>(arrayModifierProcessingOrderValueEventArgs.ProcessingOrder);
                this.ProcessingOrderChain = list;
            }
        }

        public bool ProcOrderIsLocked => !this.IsUnlocked;

        /// <summary>
        /// For example, an unlock flag of true with invalid input gives false, so ProcOrderIsLocked
        /// is true.
        /// </summary>
        public bool IsUnlocked => this.InputValid.Equals(InputValidity.Valid) && this.isUnlocked;

        public void SetUnlockState (bool unlockState)
        {
            this.isUnlocked = unlockState;
            // Only ProcOrderIsLocked is renotified; IsUnlocked raises no notification of its own.
            this.OnPropertyChanged(() => this.ProcOrderIsLocked);
        }

        private void OnProcessingOrderChanged (object parameter)
        {
            // With no assigner control attached, executing the command does nothing; the command
            // parameter is ignored either way.
            if (this.EventAssignerControl != null)
            {
                // The chain is sent as currently held in ProcessingOrderChain, wrapped in new
                // event args.
                this.EventAssignerControl.Send(new ProcessingOrderValueEventArgs(this.ProcessingOrderChain));
            }
        }
    }
}
