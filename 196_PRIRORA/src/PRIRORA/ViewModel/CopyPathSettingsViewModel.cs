/*
 * Checks a copy-paste request between two paths. If both ends and the section list pass, it sends
 * one channel-copy command through EventAssignerControl with the source, the destination and the
 * distinct sections to copy.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class CopyPathSettingsViewModel : AssignerControlViewModel
    {

        public CopyPathSettingsViewModel()
        {
        }

        public bool PasteSettingsToPath(RegularityRegularValueEventArgs source, RegularityRegularValueEventArgs dest, IEnumerable<AutoSection> autoSections)
        {
            if (!PathCopyPasteUtils.DescribesValidPathForCopyPaste(source)
                || !PathCopyPasteUtils.DescribesValidPathForCopyPaste(dest))
            {
                return false;
            }

            // Duplicate sections collapse here, so [A, A, B] sends [A, B]. A list that is empty
            // after this returns false and sends nothing.
            List<AutoSection> validSections = autoSections.Distinct().ToList();
            if (validSections.Count == 0)
            {
                return false;
            }

            RegularityRegularValueEventArgs sources = new RegularityRegularValueEventArgs(source.Regularity, source.Regular);
            RegularityRegularValueEventArgs destinations = new RegularityRegularValueEventArgs(dest.Regularity, dest.Regular);
            ChannelCopyParamsValueEventArgs param = new ChannelCopyParamsValueEventArgs(validSections);
            // Returning true means the command was sent, not that the paste was applied.
            EventAssignerControl.Send(new ChannelCopyCmdAssignerArgs(sources, destinations, param));
            return true;
        }
    }
}
