/*
 * Gives each listed regular index exactly one allowed format and passes that map to the base class
 * when the view model is built.
 */
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.ConsoleConfig;
namespace SL.SetupMenu.ViewModels.Broadcast.ConsoleConfig
{
    class ControlRoomMonitorPathTypeDetailsViewModel : PathTypeDetailsViewModel
    {
        /// <summary>
        /// Each key is a regular index mapped to a one-element array, so that regular is held to a
        /// single format, such as 1 to Stereo. Gaps in the keys, such as 6, 8 or 11 to 20, have no
        /// entry. The dictionary is static, so every instance shares it and passes that same
        /// object.
        /// </summary>
        private static readonly Dictionary<int, FormatId[]> restrictedFormats = new Dictionary<int, FormatId[]>
        {
				{0, new[] {FormatUtilities.GetFormatId(FormatName.Mono)}},
				{1, new[] {FormatUtilities.GetFormatId(FormatName.Stereo)}},
				{2, new[] {FormatUtilities.GetFormatId(FormatName.FiveDotOneC)}},
				{3, new[] {FormatUtilities.GetFormatId(FormatName.FiveDotZeroC)}},
				{4, new[] {FormatUtilities.GetFormatId(FormatName.FourCQuad)}},
				{5, new[] {FormatUtilities.GetFormatId(FormatName.FourDotOneC)}},
				{7, new[] {FormatUtilities.GetFormatId(FormatName.PRIRORAFiveDotOne)}},
				{9, new[] {FormatUtilities.GetFormatId(FormatName.PRIRORAThreeDotZero)}},
				{10, new[] {FormatUtilities.GetFormatId(FormatName.PRIRORATwoDotOne)}},
				{21, new[] {FormatUtilities.GetFormatId(FormatName.SevenDotOnePTwo)}},
				{23, new[] {FormatUtilities.GetFormatId(FormatName.SevenDotOneTwoH)}},
				{24, new[] {FormatUtilities.GetFormatId(FormatName.PRIRORASevenDotOneFour)}},
				{25, new[] {FormatUtilities.GetFormatId(FormatName.SevenDotOneTwoTwoH)}},
				{32, new[] {FormatUtilities.GetFormatId(FormatName.PRIRORAFiveDotOneFour)}},
				{33, new[] {FormatUtilities.GetFormatId(FormatName.SevenDotOneFourTwoH)}},
				{34, new[] {FormatUtilities.GetFormatId(FormatName.SevenDotOneFourFourH)}},
				{36, new[] {FormatUtilities.GetFormatId(FormatName.ThreeCQuad)}},
				{37, new[] {FormatUtilities.GetFormatId(FormatName.FourDotZero)}},
				{38, new[] {FormatUtilities.GetFormatId(FormatName.FourCQuadZero)}},
				{39, new[] {FormatUtilities.GetFormatId(FormatName.FivePointzerozero)}},
				{40, new[] {FormatUtilities.GetFormatId(FormatName.FivePointzeroTwoH)}},
				{41, new[] {FormatUtilities.GetFormatId(FormatName.Sevenptzerozero)}},
				{42, new[] {FormatUtilities.GetFormatId(FormatName.sevenptzerotwoH)}},
				{55, new[] {FormatUtilities.GetFormatId(FormatName.FiveDotOneCf)}},
				{56, new[] {FormatUtilities.GetFormatId(FormatName.FourDotOneCf)}},
				{57, new[] {FormatUtilities.GetFormatId(FormatName.FourDotZeroCf)}},
				{59, new[] {FormatUtilities.GetFormatId(FormatName.FiveDotZeroCf)}},

        };

        public ControlRoomMonitorPathTypeDetailsViewModel() : base(ConsoleConfigurationUtils.PathTypeName.ControlRoomMonitorOutputs)
        {
            // The map is applied only here in the constructor and nowhere else in this class.
            SetPerRegularRestrictedFormats(restrictedFormats);
        }
    }
}
