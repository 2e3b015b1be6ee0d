using System;
using JetBrains.Annotations;
using PRIRORA.WelveZo;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// Parameter controller for the Dante default Mic mode parameter
    /// </summary>
    public class DanteMicModeParameterController : BoolToEnumParameterController<AnalogueInputMode>
    {
        /// <summary>
        /// Constructs a new DanteMicModeParameterController instance.
        /// </summary>
        /// <param name="functionId">The function of the analogue input to which this default mode controls.</param>
        /// <param name="autoSection">The autosection in which to store the result.</param>
        public DanteMicModeParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new ParameterControlGenericFunction(functionId, autoSection, BoolToEnumConverter.Instance, AnalogueInputMode.Line))
        {
        }

        #region Nested type: BoolToEnumConverter
        /// <summary>
        /// Converts the Mic mode boolean value exposed by the remote to the AnalogueInputMode enum type used by the control parameter attached to the application.
        /// </summary>
        public class BoolToEnumConverter : IConvertsBoolToEnum<AnalogueInputMode>
        {
            /// <summary>
            /// Singleton instance.
            /// </summary>
            [NotNull]
            private static readonly BoolToEnumConverter instance = new BoolToEnumConverter();

            #region Public Properties
            /// <summary>
            /// Gets the singleton instance for the type.
            /// </summary>
            [NotNull]
            public static BoolToEnumConverter Instance
            {
                // The same stateless instance is shared by every controller of this type.
                get { return instance; }
            }
            #endregion

            /// <see cref="IConvertsBoolToEnum&lt;AnalogueInputMode&gt;.ToBool"/>
            bool IConvertsBoolToEnum<AnalogueInputMode>.ToBool(AnalogueInputMode value)
            {
                // Mic mode uses the opposite polarity to line mode: Line is true and Mic is false,
                // so a Mic selection switches the remote parameter off.
                switch (value)
                {
                    case AnalogueInputMode.Line: return true;
                    case AnalogueInputMode.Mic: return false;
                    // Values other than Line or Mic have no boolean form and are rejected.
                    default: throw new ArgumentOutOfRangeException("value");
                }
            }

            /// <see cref="IConvertsBoolToEnum&lt;AnalogueInputMode&gt;.ToEnum"/>
            AnalogueInputMode IConvertsBoolToEnum<AnalogueInputMode>.ToEnum(bool val)
            {
                // Inverse of ToBool: true gives Line and false gives Mic; keep both methods in
                // step if the polarity is ever changed.
                return val ? AnalogueInputMode.Line : AnalogueInputMode.Mic;
            }
        }
        #endregion

        #region Nested type: ParameterControlGenericFunction

        /// <summary>
        /// ParameterControlGenericFunction used by DanteMicModeParameterController.
        /// </summary>
        [Storage("Snapshot"), Grouping("LinkTo"), ActionLinkable(true)]
        private sealed class ParameterControlGenericFunction : EnumParameterControlBoolGenericFunction<AnalogueInputMode>
        {
            /// <summary>
            /// The allowed autosection assigner Ids.
            /// </summary>
            [NotNull]
            private static readonly string[] allowedAssignerIds = new[] { "Mic" };

            #region Constructor
            /// <summary>
            /// Constructs a new ParameterControlGenericFunction instance.
            /// </summary>
            /// <param name="functionId">
            /// The new function's <see cref="GenericFunction.FunctionId"/>.
            /// </param>
            /// <param name="autoSection">
            /// The section in which to save a snapshot of this GenericFunction's value.
            /// </param>
            /// <param name="converter">
            /// The converter to use to convert between the conrol parameter enum type and the remote boolean type.
            /// </param>
            /// <param name="defaultValue">
            /// The default value of the control parameter.
            /// </param>
            public ParameterControlGenericFunction(
                [NotNull] FunctionId functionId,
                [NotNull] AutoSection autoSection,
                [NotNull] IConvertsBoolToEnum<AnalogueInputMode> converter,
                AnalogueInputMode defaultValue
                )
                : base(functionId, allowedAssignerIds, autoSection, converter, defaultValue)
            {
            }
            #endregion
        }
        #endregion
    }
}
