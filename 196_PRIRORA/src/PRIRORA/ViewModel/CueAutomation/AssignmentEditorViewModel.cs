using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    /// <summary>
    /// The columns and rows the crossfade filter may show: every automation section and every
    /// path regularity, each once, in value order. The filter shows only those its crossfade
    /// settings hold.
    /// </summary>
    public static class AssignmentEditorViewModel
    {
        public static readonly IReadOnlyList<AutoSection> _validAutoSections =
            Enum.GetValues(typeof(AutoSection)).Cast<AutoSection>().Distinct().ToList();

        public static readonly IReadOnlyList<AssignerRegularity> sCrossfadeFilterRegulars =
            Enum.GetValues(typeof(AssignerRegularity)).Cast<AssignerRegularity>().Distinct().ToList();
    }
}
