/*
 * Gives the AFL path type its own details view model. At construction it passes a static table to
 * SetPerRegularRestrictedFormats, and that table maps key 2 to just the Mono format id.
 */
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.ConsoleConfig;
using System.Collections.Generic;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.ConsoleConfig
{
    public class AflPathTypeDetailsViewModel : PathTypeDetailsViewModel
    {
        private static readonly Dictionary<int, FormatId[]> restrictedFormats = new Dictionary<int, FormatId[]>
        {
            {
                2,
                new[] {FormatUtilities.GetFormatId(FormatName.Mono)}
            }
        };

        public AflPathTypeDetailsViewModel() : base(ConsoleConfigurationUtils.PathTypeName.AFL)
        {
            SetPerRegularRestrictedFormats(restrictedFormats);
        }
    }
}
