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
    /// Parameter controller for the Dante default line mode parameter
    /// </summary>
    public class DanteLineModeParameterController : BoolToEnumParameterController<AnalogueInputMode>
    {
        #region Constructor
        /// <summary>
        /// Constructs a new DanteLineModeParameterController instance.
        /// </summary>
        /// <param name="functionId">The function of the analogue input to which this default mode controls.</param>
        /// <param name="autoSection">The autosection in which to store the result.</param>
        public DanteLineModeParameterController(FunctionId functionId, AutoSection autoSection)
            : base(new ParameterControlGenericFunction(functionId, autoSection, BoolToEnumConverter.Instance, AnalogueInputMode.Line))
        {
        }
        #endregion

        #region Nested type: BoolToEnumConverter
        /// <summary>
        /// Converts the line mode boolean value exposed by the remote to the AnalogueInputMode enum type used by the control parameter attached to the application.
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
                // The same instance is returned to every caller; the converter holds no state, so
                // sharing it across controllers is harmless.
                get { return instance; }
            }
            #endregion

            /// <see cref="IConvertsBoolToEnum&lt;AnalogueInputMode&gt;.ToBool"/>
            bool IConvertsBoolToEnum<AnalogueInputMode>.ToBool(AnalogueInputMode value)
            {
                // In line mode the remote's boolean is true for Mic and false for Line, so a Line
                // selection switches the remote parameter off.
                switch (value)
                {
                    case AnalogueInputMode.Line: return false;
                    case AnalogueInputMode.Mic: return true;
                    // Any enum value other than Line or Mic cannot be expressed as the remote
                    // boolean and is rejected rather than mapped.
                    default: throw new ArgumentOutOfRangeException("value");
                }
            }

            /// <see cref="IConvertsBoolToEnum&lt;AnalogueInputMode&gt;.ToEnum"/>
            AnalogueInputMode IConvertsBoolToEnum<AnalogueInputMode>.ToEnum(bool val)
            {
                // Inverse of ToBool: true gives Mic and false gives Line, so a round trip returns
                // the original value for both members.
                return val ? AnalogueInputMode.Mic : AnalogueInputMode.Line;
            }
        }
        #endregion

        #region Nested type: ParameterControlGenericFunction

        /// <summary>
        /// ParameterControlGenericFunction used by DanteLineModeParameterController.
        /// </summary>
        [Storage("Snapshot"), Grouping("LinkTo"), ActionLinkable(true)]
        private sealed class ParameterControlGenericFunction : EnumParameterControlBoolGenericFunction<AnalogueInputMode>
        {
            /// <summary>
            /// The allowed autosection assigner Ids.
            /// </summary>
            [NotNull]
            private static readonly string[] allowedAssignerIds = new[] { "Line" };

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
