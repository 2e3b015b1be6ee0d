/*
 * Keeps a backup port's redundancy-enabled state mirrored with its main port in both directions.
 * Assigning MainFunction copies the main's current value, and the backup copies again each time
 * the main updates its hardware. When the backup updates its own hardware, it pushes its value to
 * the main. While it is handling an update that came from the main, a flag suppresses that push,
 * so the value does not bounce back.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public sealed class BackupRedundancyEnabledStateFunction : RedundancyEnabledStateFunction
    {
        private MainRedundancyEnabledStateFunction mainFunction;
        /// <summary>
        /// True only while MainFunctionUpdatedHardware runs.
        /// </summary>
        private bool processingUpdateOriginatingFromMainPort;

        public BackupRedundancyEnabledStateFunction(FunctionId functionId, IHasConfigurableHardwareRedundancy redundantComponent)
            : base(functionId, redundantComponent)
        {
        }
    
        private bool ProcessingUpdateOriginatingFromMainPort
        {
            get { return processingUpdateOriginatingFromMainPort; }
            set { processingUpdateOriginatingFromMainPort = value; }
        }

        public MainRedundancyEnabledStateFunction MainFunction
        {
            get { return mainFunction; }
            // Can be set only once, so the hardware-update handler is never subscribed twice. The
            // copy right after subscribing brings the backup into line at once.
            set
            {
                if (mainFunction != null)
                {
                    throw new InvalidOperationException("Counterpart main port may not be changed once set");
                }

                mainFunction = value;
                mainFunction.UpdatedHardware += MainFunctionUpdatedHardware;

                CopyValueFromMainFunction();
            }
        }
        
        private void MainFunctionUpdatedHardware(object sender, EventArgs e)
        {
            ProcessingUpdateOriginatingFromMainPort = true;

            // The finally block clears the flag even if the copy throws, so later local changes
            // still reach the main.
            try
            {
                CopyValueFromMainFunction();
            }
            finally
            {
                ProcessingUpdateOriginatingFromMainPort = false;
            }
        }

        private void CopyValueFromMainFunction()
        {
            MainRedundancyEnabledStateFunction mainFunction = MainFunction;
            // Before linking there is no main to copy from, so nothing happens.
            if (mainFunction == null) { return; }

            // Uses the shared True/False argument instances chosen by the main's bool instead of
            // passing on the main's own instance.
            BoolValueEventArgs value = mainFunction.CurrentBoolValue.BoolValue
                ? BoolValueEventArgs.True
                : BoolValueEventArgs.False;

            SetValue(value, false, FunctionNewValueOrigin.FromGemini);
        }

        private void UpdateMainFunction()
        {
            MainRedundancyEnabledStateFunction mainFunction = MainFunction;

            if (mainFunction != null)
            {
                mainFunction.SetValue(CurrentBoolValue, false, FunctionNewValueOrigin.FromGemini);
            }
        }

        /// <summary>
        /// The base class applies the value first. The main is then told only if the change started
        /// on the backup side.
        /// </summary>
        protected override void UpdateHardware()
        {
            base.UpdateHardware();

            if (!ProcessingUpdateOriginatingFromMainPort)
            {
                UpdateMainFunction();
            }
        }
    }
}
