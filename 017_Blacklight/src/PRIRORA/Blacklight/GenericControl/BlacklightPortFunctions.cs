/*
 * Creates, in a fixed order, the generic-control functions of one primary Blacklight port:
 * peripheral sample rate, physical port mode, requested and configured port mode, and mode
 * conflict. Only the three mode functions are kept and exposed through properties. The initial
 * physical mode comes from the port's regular and the current system model, and the configured
 * mode's initial value is derived from it. A static helper class builds comma-separated display
 * strings of the port mode enums.
 */
#region Using

using System.Data;
using System.Linq;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.Blacklight.GenericControl.Functions;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// Builds all the functions for the Blacklight port (both primary and secondary)
    /// </summary>
    public class BlacklightPortFunctionsBuilder : IProvidesBlacklightPortFunctions
    {        
        private const string BlacklightPortPeripheralSampleRate = "BlacklightPortPeripheralSampleRate";
        private const string PhysicalPortModeFunctionName = "PhysicalPortMode";
        private const string RequestedBlacklightPortModeFunctionName = "RequestedBlacklightPortMode";
        private const string ConfiguredBlacklightPortModeFunctionName = "ConfiguredBlacklightPortMode";
        private const string ModeIsInConflictFunctionName = "ModeIsInConflict";
        /// <summary>
        /// Passed as the saveSetting flag: the requested mode is not saved, while the configured
        /// mode is.
        /// </summary>
        private const bool DoNotSaveSetting = false;
        private const bool SaveSetting = true;

        #region Constructors        

        /// <summary>
        /// Build all the functions that an Blacklight port shares
        /// between all platforms / operation modes.
        /// </summary>
        /// <param name="blacklightPortFunctionIdBuilder">The Blacklight port function ID builder.</param>
        /// <param name="blacklightPortDriver">The primary Blacklight port driver.</param>
        internal BlacklightPortFunctionsBuilder(
            BlacklightPortFunctionIdBuilder blacklightPortFunctionIdBuilder, PrimaryBlacklightPortDriver blacklightPortDriver)
        {

            // Reads the driver's PeripheralSampleRateProvider, so that property must already be
            // assigned; GlobalBlacklightController sets it before building a primary port
            // controller.
            new SampleRateAssignerFunction(blacklightPortFunctionIdBuilder.BuildFunctionId(BlacklightPortPeripheralSampleRate),
                 blacklightPortDriver.PeripheralSampleRateProvider);

            var model = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            // Regular is one-based, so the first port passes 1 together with the current model.
            PhysicalPortMode initValue = PhysicalPortModeFunction.GetInitValue(blacklightPortFunctionIdBuilder.Regular, model);
            PhysicalPortMode = new PhysicalPortModeFunction(
                 blacklightPortFunctionIdBuilder.BuildFunctionId(PhysicalPortModeFunctionName),
                 PhysicalPortModeFunction.Legends,
                 new EnumValueEventArgs<PhysicalPortMode>(initValue),
                 PhysicalPortModeFunction.ValidModes);

            // The requested mode always starts as NoBlacklight, whatever the physical mode.
            RequestedBlacklightPortMode = BuildBlacklightPortModeFunction(blacklightPortFunctionIdBuilder,
                RequestedBlacklightPortModeFunctionName,
                BlacklightPortModeFunction.RequestedLegends,
                new EnumValueEventArgs<BlacklightPortMode>(BlacklightPortMode.NoBlacklight),
                BlacklightPortModeFunction.ValidRequestedModes, DoNotSaveSetting);

            // The configured start value follows the physical one: HybridDsp gives
            // BlacklightStandAlone, and any other mode, such as Madi, gives Blacklight_LEGACY.
            BlacklightPortMode physicalPortModeValue = initValue == PRIRORA.NetworkTypes.IODevice.PhysicalPortMode.HybridDsp ? BlacklightPortMode.BlacklightStandAlone : BlacklightPortMode.Blacklight_LEGACY;
            ConfiguredBlacklightPortMode = BuildBlacklightPortModeFunction(blacklightPortFunctionIdBuilder,
                ConfiguredBlacklightPortModeFunctionName,
                BlacklightPortModeFunction.ConfiguredLegends,
                new EnumValueEventArgs<BlacklightPortMode>(physicalPortModeValue),
                BlacklightPortModeFunction.ValidConfiguredModes, SaveSetting);

            // The object is not kept; it is given the primary driver itself rather than one of the
            // mode functions.
            new ModeIsInConflictFunction(
                blacklightPortFunctionIdBuilder.BuildFunctionId(ModeIsInConflictFunctionName), blacklightPortDriver);



        }
        #endregion

        #region Properties
        public IProvidesPhysicalPortMode PhysicalPortMode { get; private set; }

        public IProvidesBlacklightPortMode RequestedBlacklightPortMode { get; private set; }

        public IProvidesBlacklightPortMode ConfiguredBlacklightPortMode { get; private set; }

        #endregion


        #region Private methods

        /// <summary>
        /// Shared by the requested and configured mode functions, which differ only in name,
        /// legends, start value, valid values and save flag.
        /// </summary>
        private static IProvidesBlacklightPortMode BuildBlacklightPortModeFunction(
                BlacklightPortFunctionIdBuilder functionIdBuilder, string functionName,
                 string[] legends, EnumValueEventArgs<BlacklightPortMode> value, BlacklightPortMode[] validValues, bool saveSetting)
        {
            return new BlacklightPortModeFunction(
                functionIdBuilder.BuildFunctionId(functionName),
                legends, value, validValues, saveSetting);
        }



        #endregion
    }

    /// <summary>
    /// Useful extension methods for working support PhysicalPortMode and BlacklightPortMode
    /// </summary>
    public static partial class BlacklightPortModeHelper
    {
        /// <summary>
        /// Returns a new array on each call; only Madi and HybridDsp are listed.
        /// </summary>
        public static PhysicalPortMode[] ValidPhysicalPortModes()
        {
            return new[] { PhysicalPortMode.Madi, PhysicalPortMode.HybridDsp };
        }

        public static string DisplayValidPhysicalPortModes()
        {
            // string.Join formats each enum by name, giving "Madi, HybridDsp".
            return string.Join(", ", ValidPhysicalPortModes());
        }

        public static string DisplayBlacklightPortModes()
        {
            // Lists every name of BlacklightPortMode, including modes that are not valid as
            // configured modes.
            return string.Join(", ", System.Enum.GetNames(typeof(BlacklightPortMode)));
        }

        public static string DisplayValidConfiguredBlacklightPortModes()
        {
            // Joins the valid configured modes the same way as the physical ones.
            return string.Join(", ", ValidConfiguredBlacklightPortModes());
        }
    }
}
