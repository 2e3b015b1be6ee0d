/*
 * Supplies the labels used when an AssignerRegularity appears in a path name, in a long and a
 * compact form, each from its own lookup table. Dry variants carry a "*" prefix on the wet label.
 * Values absent from a table fall back to their enum name. Both tables list the same 22 values.
 */
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    public static class AssignerRegularityPathNameHelper
    {
        /// <summary>
        /// Example: DryStem gives "*Stem" and TalkbackChannel gives "TB". The three rack entries
        /// store their own ToString() text, which is what the fallback would return anyway.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, string> pathNameLabels =
            new Dictionary<AssignerRegularity, string>()
            {
                { AssignerRegularity.InputChannel, "Ch" },
                { AssignerRegularity.DryInputChannel, "*Ch" },
                { AssignerRegularity.Aux, "Aux" },
                { AssignerRegularity.DryAux, "*Aux" },
                { AssignerRegularity.Stem, "Stem" },
                { AssignerRegularity.DryStem, "*Stem" },
                { AssignerRegularity.Master, "Master" },
                { AssignerRegularity.DryMaster, "*Master" },

                // There are no ocp versions of these. return unchanged.
                { AssignerRegularity.RackObject, AssignerRegularity.RackObject.ToString() },
                { AssignerRegularity.RackSlot, AssignerRegularity.RackSlot.ToString() },
                { AssignerRegularity.RackDevice, AssignerRegularity.RackDevice.ToString() },
                { AssignerRegularity.VCA, "VCA" },
                { AssignerRegularity.SoloChannel, "Solo Channel" },
                { AssignerRegularity.MatrixChannel, "Matrix" },
                { AssignerRegularity.TalkbackChannel, "TB" },
                { AssignerRegularity.TrackBus, "Track Bus" },
                { AssignerRegularity.MixMinusBus, "Mix Minus" },
                { AssignerRegularity.AFLBus, "AFL" },
                { AssignerRegularity.PFLBus, "PFL" },
                { AssignerRegularity.ToneBus, "Tone Bus" },
                { AssignerRegularity.IdentBus, "Ident Bus" },
                { AssignerRegularity.OSCPathRegularity, "OSC" },
            };

        /// <summary>
        /// Compact labels are not all unique: Master and MatrixChannel both give "m", so a short
        /// label alone cannot be mapped back to one value.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, string> pathNameShortLabels =
            new Dictionary<AssignerRegularity, string>()
            {
                { AssignerRegularity.InputChannel, "c" },
                { AssignerRegularity.DryInputChannel, "*c" },
                { AssignerRegularity.Aux, "a" },
                { AssignerRegularity.DryAux, "*a" },
                { AssignerRegularity.Stem, "s" },
                { AssignerRegularity.DryStem, "*s" },
                { AssignerRegularity.Master, "m" },
                { AssignerRegularity.DryMaster, "*m" },

                // There are no ocp versions of these. return unchanged.
                { AssignerRegularity.RackObject, AssignerRegularity.RackObject.ToString() },
                { AssignerRegularity.RackSlot, AssignerRegularity.RackSlot.ToString() },
                { AssignerRegularity.RackDevice, AssignerRegularity.RackDevice.ToString() },
                { AssignerRegularity.VCA, "v" },
                { AssignerRegularity.SoloChannel, "sc" },
                { AssignerRegularity.MatrixChannel, "m" },
                { AssignerRegularity.TalkbackChannel, "t" },
                { AssignerRegularity.TrackBus, "tb" },
                { AssignerRegularity.MixMinusBus, "mm" },
                { AssignerRegularity.AFLBus, "af" },
                { AssignerRegularity.PFLBus, "pf" },
                { AssignerRegularity.ToneBus, "tn" },
                { AssignerRegularity.IdentBus, "id" },
                { AssignerRegularity.OSCPathRegularity, "oc" },
            };

        /// <summary>
        /// Uses ContainsKey and then the indexer; the two lookups agree because no code here
        /// changes the table after initialization.
        /// </summary>
        public static string PathNameLabel(this AssignerRegularity regularity)
        {
            // Example: OcpInputChannel, Console and every other unlisted value come back as their
            // enum names, such as "OcpInputChannel".
            if (!AssignerRegularityPathNameHelper.pathNameLabels.ContainsKey(regularity))
            {
                return regularity.ToString();
            }

            return AssignerRegularityPathNameHelper.pathNameLabels[regularity];
        }

        /// <summary>
        /// Follows the same pattern as PathNameLabel over the compact table: DryInputChannel gives
        /// "*c", PFLBus gives "pf", and unlisted values give their enum names.
        /// </summary>
        public static string PathNameShortLabel(this AssignerRegularity regularity)
        {
            if (!AssignerRegularityPathNameHelper.pathNameShortLabels.ContainsKey(regularity))
            {
                return regularity.ToString();
            }

            return AssignerRegularityPathNameHelper.pathNameShortLabels[regularity];
        }
    }
}
