using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// A DawAssigner function that displays data in one of a range of fixed formats.
    /// </summary>
    /// <typeparam name="TEnum">An enumeration type to use as the valid data range</typeparam>
    public class EnumDawAssignerFunction<TEnum> : DawAssignerFunction where TEnum : struct, IConvertible
    {
        #region Fields
        /// <summary>The valid data range</summary>
        private readonly TEnum[] m_ValidEnumEntries;

        /// <summary>The default value</summary>
        private readonly TEnum m_DefaultValue;
        #endregion
        #region ctor

        /// <summary>
        /// Constructor giving the range of data values allowed
        /// </summary>
        /// <param name="functionId">The ID of this function</param>
        /// <param name="legends">The legends to use</param>
        /// <param name="dawControlMessage">Message ID to use to talk to the DAW</param>
        /// <param name="sendsToDaw">True to indicate that this function can send data to the DAW, false to say it is never used</param>
        /// <param name="receivesFromDaw">True to indicate that this function can receive data from the DAW, false to say it is never received</param>
        /// <param name="validEnumEntries">List of enum values the user can use. If this parameter is null or omitted then all enum values are valid</param>
        /// <param name="defaultValue">Default value for this function</param>
        /// <param name="outgoingMessagePortBehaviour">Overriding outgoing message behaviour for Daw control message, if required.</param>
        /// <param name="incomingMessagePortBehaviour">Overriding incoming message behaviour for Daw control message, if required.</param>
        public EnumDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage, bool sendsToDaw, bool receivesFromDaw,
            TEnum[] validEnumEntries = null, TEnum? defaultValue = null,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends,
                    DisplayAs.LedRing, dawControlMessage, sendsToDaw, receivesFromDaw,
                    outgoingMessagePortBehaviour,
                    incomingMessagePortBehaviour)
        {
            // A null list is stored as it stands and passed on in the prepare data, meaning every
            // enum value is allowed.
            m_ValidEnumEntries = validEnumEntries;
            // Without a default, the field keeps default(TEnum), which is the enum member whose
            // value is zero.
            if (defaultValue.HasValue)
            {
                m_DefaultValue = defaultValue.Value;
            }
        }
        #endregion // ctor

        #region Overrides

        #region GetDefaultValue
        protected override ValueEventArgs GetDefaultValue()
        {
            // A new instance is built on each call, unlike the shared defaults in the other
            // functions.
            return new EnumValueEventArgs<TEnum>(m_DefaultValue);
        }
        #endregion // GetDefaultValue

        #region Input
        protected override void Input(ValueEventArgs value)
        {
            // Only values of the same TEnum type are forwarded; any other input is dropped
            // silently, without a trace.
            if (value is EnumValueEventArgs<TEnum> enumValueEventArgs)
            {
                SendToDaw(new EnumDawControlValue<TEnum>(enumValueEventArgs.EnumValue));
            }
        }
        #endregion

        #region ProcessDawInput
        /// <summary>
        /// Process input from the DAW to this function with a given DAW control message ID. This
        /// should be overridden by any function that can receive data from the DAW. It should
        /// forward the data to the LCD aliases to display the values.
        /// </summary>
        /// <param name="dawControlMessage">The DAW control message ID that this value is sent on</param>
        /// <param name="valueToProcess">The value to process</param>
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            // The enum type must match TEnum exactly; a value of a different enum type is traced
            // as an error and not displayed.
            if (valueToProcess is EnumDawControlValue<TEnum> v)
            {
                SendToDisplays(new EnumValueEventArgs<TEnum>(v.Value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "EnumDawAssignerFunction {0} received DAW input {1} for message {2}",
                    Id, valueToProcess, dawControlMessage);
                return;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0,
                "EnumDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.",
                 valueToProcess.GetType());
        }
        #endregion // ProcessDawInput

        #region CollatePrepareData

        protected override void CollatePrepareData()
        {
            // An existing prepare object of the right type is reused, so any fields set on it
            // before are kept; only ValidEnumEntries is overwritten.
            if (!(PrepareData is EnumPrepareEventArgs<TEnum>))
            {
                PrepareData = new EnumPrepareEventArgs<TEnum>();
            }

            ((EnumPrepareEventArgs<TEnum>)PrepareData).ValidEnumEntries = m_ValidEnumEntries;

            // The base call comes last so that it sees the enum-specific data already filled in.
            base.CollatePrepareData();
        }
        #endregion

        #endregion // Overrides

    }
}
