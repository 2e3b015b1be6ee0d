namespace PRIRORA.ConfigImportExport
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;

    /// <summary>
    /// Path data plus the position at which it is listed.
    /// </summary>
    public class ConfiguredPathData : PathData
    {
        public int DisplayIndex { get; set; }
    }

    /// <summary>
    /// Applied to FormatName members to give their channel count.
    /// </summary>
    public class NumComponentsAttribute : Attribute
    {
        public NumComponentsAttribute(int numComponents)
        {
            NumComponents = numComponents;
        }

        public int NumComponents { get; private set; }
    }

    /// <summary>
    /// Represents a config path format to export.
    /// </summary>
    public class PathData
    {
        public string Name { get; set; }
        public FormatId FormatIdData { get; set; }

        public override string ToString()
        {
            // Quoted so it reads as one field; throws if FormatIdData is null.
            return string.Format("\"{0} - {1}\"", Name, FormatIdData.ToString());
        }
    }

    /// <summary>
    /// Values are explicit, so reordering members keeps the stored numbers; each member needs
    /// NumComponents for FormatUtilities to load.
    /// </summary>
    public enum FormatName
    {
        /// <summary>
        /// Invalid carries 1 component so the startup assert, which requires more than 0, still
        /// passes.
        /// </summary>
        [NumComponents(1)]
        [System.ComponentModel.Description("InvalidConsoleConfigFormat")]
        Invalid = 0,

        [NumComponents(1)] [System.ComponentModel.Description("Mono")] Mono = 1,
        [NumComponents(2)] [System.ComponentModel.Description("Stereo")] Stereo = 2,
        [NumComponents(3)] [System.ComponentModel.Description("LCR")] LCR = 3,
        [NumComponents(4)] [System.ComponentModel.Description("4.0")] FourNought = 4,
        [NumComponents(6)] [System.ComponentModel.Description("5.1")] FiveOne = 5,
        [NumComponents(8)] [System.ComponentModel.Description("7.1")] SevenOne = 6,
        /// <summary>
        /// Widths repeat across layouts (5.1.2, 7.1 and 4.0.4 are all 8), so width alone cannot
        /// identify a format.
        /// </summary>
        [NumComponents(8)] [System.ComponentModel.Description("5.1.2")] FiveOneTwo = 7,
        [NumComponents(10)] [System.ComponentModel.Description("5.1.4")] FiveOneFour = 8,
        [NumComponents(10)] [System.ComponentModel.Description("7.1.2")] SevenOneTwo = 9,
        [NumComponents(12)] [System.ComponentModel.Description("7.1.4")] SevenOneFour = 10,
        [NumComponents(8)] [System.ComponentModel.Description("4.0.4")] FourZeroFour = 11,
        /// <summary>
        /// Formats that need official group names and whose channels cannot be renamed (196's
        /// ConsoleConfigurationUtils restricts the PFL, studio monitor and matrix output paths to them);
        /// known here by name only, so each carries 1 component, as Invalid does.
        /// </summary>
        [NumComponents(1)] [System.ComponentModel.Description("Pandora")] Pandora = 12,
        [NumComponents(1)] [System.ComponentModel.Description("QMaster")] QMaster = 13,
        [NumComponents(1)] [System.ComponentModel.Description("Studer_NMOS")] Studer_NMOS = 14,
        /// <summary>
        /// The monitor output formats of the control room monitor paths (the setup menu's console configuration, 151,
        /// fixes one to each monitor output regular), each as wide as its name says; 4.0 is FourNought.
        /// </summary>
        [NumComponents(6)] [System.ComponentModel.Description("5.1C")] FiveDotOneC = 15,
        [NumComponents(5)] [System.ComponentModel.Description("5.0C")] FiveDotZeroC = 16,
        [NumComponents(4)] [System.ComponentModel.Description("4C Quad")] FourCQuad = 17,
        [NumComponents(5)] [System.ComponentModel.Description("4.1C")] FourDotOneC = 18,
        [NumComponents(6)] [System.ComponentModel.Description("PRIRORA 5.1")] PRIRORAFiveDotOne = 19,
        [NumComponents(3)] [System.ComponentModel.Description("PRIRORA 3.0")] PRIRORAThreeDotZero = 20,
        [NumComponents(3)] [System.ComponentModel.Description("PRIRORA 2.1")] PRIRORATwoDotOne = 21,
        [NumComponents(10)] [System.ComponentModel.Description("7.1P2")] SevenDotOnePTwo = 22,
        [NumComponents(10)] [System.ComponentModel.Description("7.1 2H")] SevenDotOneTwoH = 23,
        [NumComponents(12)] [System.ComponentModel.Description("PRIRORA 7.1.4")] PRIRORASevenDotOneFour = 24,
        [NumComponents(12)] [System.ComponentModel.Description("7.1.2 2H")] SevenDotOneTwoTwoH = 25,
        [NumComponents(10)] [System.ComponentModel.Description("PRIRORA 5.1.4")] PRIRORAFiveDotOneFour = 26,
        [NumComponents(14)] [System.ComponentModel.Description("7.1.4 2H")] SevenDotOneFourTwoH = 27,
        [NumComponents(16)] [System.ComponentModel.Description("7.1.4 4H")] SevenDotOneFourFourH = 28,
        [NumComponents(3)] [System.ComponentModel.Description("3C Quad")] ThreeCQuad = 29,
        [NumComponents(4)] [System.ComponentModel.Description("4C Quad 0")] FourCQuadZero = 30,
        [NumComponents(5)] [System.ComponentModel.Description("5.0.0")] FivePointzerozero = 31,
        [NumComponents(7)] [System.ComponentModel.Description("5.0 2H")] FivePointzeroTwoH = 32,
        [NumComponents(7)] [System.ComponentModel.Description("7.0.0")] Sevenptzerozero = 33,
        [NumComponents(9)] [System.ComponentModel.Description("7.0 2H")] sevenptzerotwoH = 34,
        [NumComponents(6)] [System.ComponentModel.Description("5.1Cf")] FiveDotOneCf = 35,
        [NumComponents(5)] [System.ComponentModel.Description("4.1Cf")] FourDotOneCf = 36,
        [NumComponents(4)] [System.ComponentModel.Description("4.0Cf")] FourDotZeroCf = 37,
        [NumComponents(5)] [System.ComponentModel.Description("5.0Cf")] FiveDotZeroCf = 38,
        FourDotZero = FourNought,
    }

    /// <summary>
    /// Supplies the configured paths of one regularity for export and raises an event when their
    /// count changes.
    /// </summary>
    public interface IExportsPathConfigurations
    {
        event EventHandler FormattedPathCountChanged;

        /// <summary>
        /// Returns a count of all paths, excluding defaults, 
        /// that are <see cref="AssignerRegularity.MIX_SINGLEINPUT"/>
        /// or <see cref="AssignerRegularity.MIX_MULTI"/>
        /// </summary>
        int GetFormattedPathCount();

        List<ConfiguredPathData> GetConfiguredPathDataList();
    }

    /// <summary>
    /// Applies imported path formats for one regularity and reports DSP usage.
    /// </summary>
    public interface IImportsPathConfigurations
    {
        AssignerRegularity Regularity { get; }

        /// <summary>
        /// When overwriteCurrentPaths is false the imported paths are expected to add to the
        /// existing ones.
        /// </summary>
        void ImportPathConfigurations(List<PathData> pathConfigDataList, Boolean overwriteCurrentPaths);

        /// <summary>
        /// Returns a count of remaining paths that can be added,
        /// these will be <see cref="AssignerRegularity.MIX_SINGLEINPUT"/>
        /// or <see cref="AssignerRegularity.MIX_MULTI"/>
        /// </summary>
        int GetFreeDspPathCount();

        int GetUsedDspPathCount();

        DspStats GetDspCounts();
    }

    /// <summary>
    /// Looks up importers and exporters by regularity and lets callers watch DSP usage.
    /// </summary>
    public interface IManagesPathConfigurations
    {
        IImportsPathConfigurations GetImportConfiguratorForRegularity(AssignerRegularity regularity);

        IExportsPathConfigurations GetExportConfiguratorForRegularity(AssignerRegularity regularity);

        void AddDspUsageChangedEventHandler(AssignerRegularity regularity, EventHandler handler);
    }
}
