using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Basic implementation of DAW control functions.
    /// </summary>
    public abstract class DawAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Basic construction for abstract base type.
        /// </summary>
        /// <param name="functionId">FunctionId of the function (or one of its regulars).</param>
        /// <param name="legends">Legends for the function.</param>
        /// <param name="displayAs">How to display the function (useful for unusual formats like meters & time).</param>
        /// <param name="dawControlMessage">DawControlMessage to use to send data out, null not to send.</param>
        /// <param name="sendsToDaw">Whether to send out data to the DAW.</param>
        /// <param name="receivesFromDaw">Whether to register to receive data from the DAW.</param>
        /// <param name="outgoingMessagePortBehaviour">Optional control of where to send messages for a given port.</param>
        /// <param name="incomingMessagePortBehaviour">Optional control of where to send messages for a given port.</param>
        protected DawAssignerFunction(FunctionId functionId, string[] legends, DisplayAs displayAs, DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw, OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null) :
            base(functionId, displayAs, null, sendsToDaw ? InputValidity.Permitted : InputValidity.NotPermitted, receivesFromDaw ? OutputValidity.NormalOutputPermitted : OutputValidity.NotEnabled, DisplayUnits.NoUnits)
        {
            // Legends are added before message handling is set up, so they are in place before any
            // DAW input can reach ProcessDawInput.
            AddLegends(legends);
            m_PrimaryDawControlMessage = dawControlMessage;
            m_OutgoingOptions = outgoingMessagePortBehaviour;
            m_IncomingOptions = incomingMessagePortBehaviour;
            // Only functions that receive from the DAW clear their own display on reset, because
            // only they have DAW state to discard.
            m_ManagesDefault = receivesFromDaw;
            m_ReceivedDawMessage = false;


            // Create a DawControlMessageHandler and register the input handling callback for it
            SetUpMessageHandling(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        /// <summary>
        /// Trace source initialised for all instances.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawAssignerFunction");

        /// <summary>
        /// Registers an addition message handler (with different direction) or an output-only message handler. 
        /// </summary>
        /// <param name="dawControlMessage">Message to handle.</param>
        /// <param name="sendsToDaw">Whether to send out data to the DAW.</param>
        /// <param name="receivesFromDaw">Whether to register to receive data from the DAW.</param>
        public void AddAdditionalMessageHandler(DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw)
        {
            // Once any handler receives, the function manages its default from then on; adding a
            // send-only handler never turns this off.
            m_ManagesDefault |= receivesFromDaw;
            SetUpMessageHandling(dawControlMessage, sendsToDaw, receivesFromDaw);
        }

        private void SetUpMessageHandling(DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw)
        {
            // A handler is created even when it neither sends nor receives, which still registers
            // a callback on the port.
            DawControlMessageHandler wantHandler = new DawControlMessageHandler(dawControlMessage, Regularity, Regular,
                m_OutgoingOptions, m_IncomingOptions);
            if (receivesFromDaw)
            {
                // Receive handlers are only hooked to the event and are not stored, so the action
                // handler's callback keeps them alive.
                wantHandler.InputReceived += DawMessageReceived;
            }

            if (sendsToDaw)
            {
                // Dictionary.Add throws if the same message is registered for sending twice on one
                // function.
                m_DawControlMessageHandlers.Add(dawControlMessage, wantHandler);
            }
        }

        /// <summary>
        /// Resets to default value, relevant where hardware doesn't automatically cycle during power-up.
        /// </summary>
        public virtual void ResetToDefaultValue()
        {
            // The flag is cleared before the display, so the default stays on screen until new DAW
            // input arrives.
            m_ReceivedDawMessage = false;
            if (m_ManagesDefault)
            {
                ClearDisplay();
            }
        }

        /// <summary>
        /// Makes sure the default display is shown when none has been received from the DAW.
        /// </summary>
        protected void UpdateOnDefaultValueChange()
        {
            // A DAW value takes precedence, so a default change does not overwrite what the DAW
            // has shown.
            if (!m_ReceivedDawMessage)
            {
                ClearDisplay();
            }
        }

        /// <summary>
        /// Gets the default ValueEventArgs that we should display when no DAW control message has been set.
        /// </summary>
        /// <returns></returns>
        protected virtual ValueEventArgs GetDefaultValue()
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.GetDefaultValue() must be overridden for objects which call it.");
            return null;
        }

        /// <summary>
        /// Convenience method to clear the display of this function.
        /// </summary>
        private void ClearDisplay()
        {
            // Subclasses that clear the display must override GetDefaultValue, as the base version
            // asserts and returns null.
            SendToDisplays(GetDefaultValue());
        }

        /// <summary>
        /// Handler for DAW control messages.
        /// </summary>
        /// <param name="sender">The sender of the event, should be the message handler.</param>
        /// <param name="dawControlEventArgs">Event argument containing the message and value.</param>
        private void DawMessageReceived(object sender, DawInputEventArgs dawControlEventArgs)
        {
            // Set before processing, so a default change raised during ProcessDawInput does not
            // replace the DAW value.
            m_ReceivedDawMessage = true;
            ProcessDawInput(dawControlEventArgs.DawControlMessageType, dawControlEventArgs.Value);
        }

        /// <summary>
        /// Implement to change the display state in response to DAW control commands.
        /// </summary>
        /// <param name="dawControlMessage">The message received from the DAW.</param>
        /// <param name="valueToProcess">The value associated with the message.</param>
        protected virtual void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.ProcessDawInput() must be overridden for objects which accept DAW input.");
        }

        /// <summary>
        /// Implement to accept new values from the assigner.
        /// The default implementation asserts.
        /// </summary>
        /// <param name="e">Value EventArgs to identify type and value.</param>
        protected override void Input(ValueEventArgs e)
        {
            PriroraAssert.Assert(false, "DawAssignerFunction.Input() must be overridden for objects which accept input from the assigner.");
        }

        /// <summary>
        /// Sends the value to the DAW regardless of type, and outputs whether a tally is expected.
        /// <param name="newDawValue">Value to send</param>
        /// <param name="tallyExpected">A value which may be set true if the DAW tally is expected to follow (only valid for certain functions).</param>
        /// </summary>
        protected void SendToDaw(DawControlValue newDawValue, out bool? tallyExpected)
        {
            SendToDaw(m_PrimaryDawControlMessage, newDawValue, out tallyExpected);
        }

        /// <summary>
        /// Sends the value to the DAW regardless of type.
        /// <param name="newDawValue">Value to send</param>
        /// </summary>
        protected void SendToDaw(DawControlValue newDawValue)
        {
            SendToDaw(newDawValue, out _);
        }

        /// <summary>
        /// Sends a message to the DAW.
        /// </summary>
        /// <param name="dawControlMessage">DawControlMessage type</param>
        /// <param name="newDawValue">Value to send along with message</param>
        /// <param name="tallyExpected">A value which may be set true if the DAW tally is expected to follow (only valid for certain functions).</param>
        protected void SendToDaw(DawControlMessage dawControlMessage, DawControlValue newDawValue, out bool? tallyExpected)
        {
            if (m_DawControlMessageHandlers.TryGetValue(dawControlMessage, out DawControlMessageHandler handler))
            {
                handler.SendMessage(newDawValue, out tallyExpected);
            }
            else
            {
                // An unregistered message sends nothing and reports no tally, not an unknown one.
                tallyExpected = false;
                s_trace.TraceEvent(TraceEventType.Error, 0, "SendToDaw Requested for {0} but {1} hasn't been registered for sending.", Id, dawControlMessage);
            }
        }

        #region Private data members

        private readonly DawControlMessage m_PrimaryDawControlMessage;
        private readonly Dictionary<DawControlMessage, DawControlMessageHandler> m_DawControlMessageHandlers = new Dictionary<DawControlMessage, DawControlMessageHandler>();
        private readonly OutgoingMessagePortBehaviour? m_OutgoingOptions;
        private readonly IncomingMessagePortBehaviour? m_IncomingOptions;
        private bool m_ReceivedDawMessage;
        private bool m_ManagesDefault;
        #endregion Private data members
    }

    /// <summary>
    /// Convenience derived class for detentless encoders, use whenever we don't need any
    /// special message handling.
    /// </summary>
    public class EncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        /// <summary>
        /// Constructor for encoder functions.
        /// </summary>
        /// <param name="functionId">FunctionId of the function, typically that of regular 0 (prior).</param>
        /// <param name="legends">Legends for the function, that will cycle on broadcast.</param>
        /// <param name="dawControlMessage">DawControlMessage to use to send data out, null not to send.</param>
        /// <param name="outgoingMessagePortBehaviour">Optional control of where to send messages for a given port.</param>
        /// <param name="incomingMessagePortBehaviour">Optional control of where to send messages for a given port.</param>
        /// <param name="deltaScaleFactor">Scale factor from full-scale detentless encoder turn to delta required at DAW end.</param>
        public EncoderDawAssignerFunction(FunctionId functionId, string[] legends, DawControlMessage dawControlMessage, OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null, IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null, double deltaScaleFactor = 1.0)
            : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // Full turn delta is 400 scaled, e.g. a factor of 0.5 gives 200; Convert.ToInt32
            // rounds halves to even.
            m_Delta = Convert.ToInt32(nominalFullTurnDelta * deltaScaleFactor);
            // The decoder is built from the scaled delta, the same value NominalFullTurnDelta
            // exposes, not the unscaled 400.
            m_ValueDecoder = new DeltaValueDecoder(NominalFullTurnDelta, 4);
        }

        /// <summary>
        /// Calculated full scale value, suitable for scaling encoder input to an acceptable level of response for a large range
        /// like panning.
        /// </summary>
        public int NominalFullTurnDelta => m_Delta;

        #region Private data members

        private readonly DeltaValueDecoder m_ValueDecoder;
        private const int nominalFullTurnDelta = 400;
        private readonly int m_Delta;

        #endregion Private data members

        /// <summary>
        /// Convert relative encoder input for controls with a range of NominalFullTurnDelta to a range relevant to your control.
        /// Send the converted value to the DAW.
        /// </summary>
        /// <param name="e">Assigner event to process.</param>
        protected override void Input(ValueEventArgs e)
        {
            // Deal with new value from the assigner for this function only
            if (e is DeltaValueEventArgs deltaValue)
            {
                int newDelta = m_ValueDecoder.ProcessDeltaValue(deltaValue);
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} received encoder input {1}, scaled to {2}", Id, deltaValue.DeltaValue, newDelta);
                // Zero deltas after decoding are not sent, so slow turns that round to nothing
                // produce no DAW traffic.
                if (newDelta != 0)
                {
                    SendToDaw(new IntDawControlValue(newDelta));
                }
            }
            else if (e is RealValueEventArgs realValue)
            {
                // Real values are reported as errors; other event types are ignored silently.
                s_trace.TraceEvent(TraceEventType.Error, 0, "EncoderDawAssignerFunction.Input received {0} but needs DeltaValueEventArgs", e.GetType());
            }
        }

        /// <summary>
        /// Makes sure the prepare data is of the delta type before collating it.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // Any other prepare data is replaced with a fresh delta one, dropping what it held, so
            // the base always collates delta data.
            if (!(PrepareData is DeltaPrepareEventArgs prepareDeltaValue))
            {
                prepareDeltaValue = new DeltaPrepareEventArgs();
                PrepareData = prepareDeltaValue;
            }

            base.CollatePrepareData();
        }
    }
}
