/*
 * Extension methods that split an assigner layer into banks of 16 consecutive entries and derive
 * each bank's contents, name, LED colour and the bank count. Entries are read through GetRegular
 * as a regularity and a regular. Range names convert regulars to displayed numbers through the
 * path-number viewer and pass them to BuildBankName, which groups runs of one regularity under a
 * label and compresses contiguous numbers. A bank regular becomes a zero-based bank index through
 * AssignerRegularityHelper.ToIndex before it is multiplied by 16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib {
    public static class AssignerLayerExtensions {
        /// <summary>
        /// Returned when a range mixes regularities (RangeName) or when a compact name exceeds 60
        /// characters (LongRangeName).
        /// </summary>
        public const string MiscBankName = "Misc";
        public const LedColourType MiscBankColour = LedColourType.None;

        /// <summary>
        /// Returns null when bankRegular is below the BankDisplay minimum or the bank starts past
        /// the layer's end. Unreadable entries are skipped and a partial bank is padded with NotSet
        /// entries: with 20 entries, bank index 1 reads entries 16 to 19 and appends 12 padding
        /// entries.
        /// </summary>
        public static List<RegularAndRegularity> BankContent(this IAssignerLayer layer, int bankRegular) {
            
            if (bankRegular < AssignerRegularityHelper.Min(AssignerRegularity.BankDisplay))
                return null;
            int index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BankDisplay, bankRegular);
            var first = index * 16;
            var last = first + 16;
           
            var regularCount = layer.GetNumberOfRegulars();
            if (first >= regularCount)
                return null;
            var content = new List<RegularAndRegularity>();
            for (var i = first; i < last && i < regularCount; i++) {
    
                int regular;
                AssignerRegularity regularity;
                if (!layer.GetRegular(i, out regular, out regularity))
                    continue;
                content.Add(new RegularAndRegularity(regularity, regular));
            }
            // At most 16 entries are read, so only a full bank or an empty list gives zero here,
            // and an empty list is returned unpadded.
            var amountExtra = content.Count % 16;
            if (amountExtra != 0) {
                for (var i = 0; i < 16 - amountExtra; i++)
                    content.Add(new RegularAndRegularity(AssignerRegularity.NotSet, 0));
            }
            return content;
        }

        /// <summary>
        /// Uses long labels over the half-open range [begin, end). Returns an empty string when the
        /// entry at begin is unreadable or NotSet, skips NotSet entries, and returns MiscBankName
        /// if more than one regularity remains.
        /// </summary>
        public static string RangeName(this IAssignerLayer layer, int begin, int end) {
            var regulars = new List<int>();
            var regularities = new List<AssignerRegularity>();
            int firstR;
            AssignerRegularity firstReg;
            if (!layer.GetRegular(begin, out firstR, out firstReg) || firstReg == AssignerRegularity.NotSet)
                return string.Empty;

            for (var i = begin; i < end; i++) {
                int regular;
                AssignerRegularity regularity;

                layer.GetRegular(i, out regular, out regularity);
               
                int displayedNumber = PathNumMapViewer.TheViewer.GetDisplayNumber(regularity, regular);

                if (regularity == AssignerRegularity.NotSet)
                    continue; 

                regulars.Add(displayedNumber);
                regularities.Add(regularity);
            }
            if (regularities.Distinct().Count() != 1)
                return MiscBankName;
            return BuildBankName(regulars, regularities, true);
        }

        /// <summary>
        /// No lower-bound or layer-size check is made here, unlike in BankContent.
        /// </summary>
        public static string DefaultBankName(this IAssignerLayer layer, int bankRegular) {
            int index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BankDisplay, bankRegular);

            var first = index * 16;
            var last = first + 16;
            return RangeName(layer, first, last);
        }

        /// <summary>
        /// Skips unreadable and NotSet entries and allows mixed regularities with short labels.
        /// Returns an empty string if nothing remains.
        /// </summary>
        public static string LongRangeName(this IAssignerLayer layer, int begin, int end) {
            var regulars = new List<int>();
            var regularities = new List<AssignerRegularity>();
            for (var i = begin; i < end; i++) {
                int regular;
                AssignerRegularity regularity;
                if (!layer.GetRegular(i, out regular, out regularity))
                    continue;
                if (regularity == AssignerRegularity.NotSet)
                    continue; 
               
                regulars.Add(
                    PathNumMapViewer.TheViewer.GetDisplayNumber(regularity,regular));
                regularities.Add(regularity);
            }
            if (regulars.Count == 0)
                return string.Empty;
            var name = BuildBankName(regulars, regularities, false);
            return name.Length <= 60 ? name : MiscBankName;
        }

        /// <summary>
        /// Two displayed numbers are contiguous when they are adjacent or when no displayed number
        /// of that regularity lies strictly between them. For example, with {1,2,3,7,8}, 3 and 7
        /// are contiguous. When to is not greater than from the loop does not run, so the result is
        /// true.
        /// </summary>
        private static bool IsContiguous(AssignerRegularity regularity, int from, int to) {
            if (from + 1 == to)
                return true;
            var set = new HashSet<int>(
                PathNumMapViewer.TheViewer.GetDisplayNumbers(regularity).Distinct());
            for (var i = from + 1; i < to; i++) {
                if (set.Contains(i))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each change of regularity starts a "Label n" segment, and segments after the first are
        /// prefixed with " | ". Within a segment, joined runs print as "a-b" and other items are
        /// comma-separated. The regularities list needs at least as many items as regulars.
        /// </summary>
        public static string BuildBankName(List<int> regulars, List<AssignerRegularity> regularities, bool useLongRegularityNames) {
           
            int regularCount = regulars.Count;
            var result = new StringBuilder();
            for (var j = 0; j < regularCount; j++) {
                if (j == 0) {
                    result.Append(useLongRegularityNames
                        ? regularities[j].LongLabel() + " " + regulars[j]
                        : regularities[j].Label() + " " + regulars[j]);
                }
                else if (regularities[j] != regularities[j - 1]) {
                    result.Append(useLongRegularityNames 
                        ? " | " + regularities[j].LongLabel() + " " + regulars[j]
                        : " | " +regularities[j].Label() + " " + regulars[j]);
                }

                // Consumes the rest of the same-regularity run and leaves j on its last item, so
                // the outer j++ lands on the next regularity. For 1,2,3,5 with 4 existing, this
                // produces "Label 1-3,5".
                while (j < regularCount - 1 && regularities[j + 1] == regularities[j]) {
                    if (IsContiguous(regularities[j], regulars[j], regulars[j + 1])) {
                        j++;
                        while (j < regularCount - 1 && regularities[j + 1] == regularities[j] &&
                               IsContiguous(regularities[j], regulars[j], regulars[j + 1]))
                            j++;
                        result.Append("-" + regulars[j]);
                    }
                    else {
                        j++;
                        result.Append("," + regulars[j]);
                    }
                    // The next item is written with a comma without a contiguity check, and the
                    // loop then tries to extend a range from it, so 1,2,3,5,6 gives "1-3,5-6".
                    if (j < regularCount - 1 && regularities[j + 1] == regularities[j]) {
                        j++;
                        result.Append("," + regulars[j]);
                    }
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Because this uses LongRangeName, the result has short labels and the 60-character limit.
        /// </summary>
        public static string LongBankName(this IAssignerLayer layer, int bankRegular) {
            int index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BankDisplay, bankRegular);
            var first = index * 16;
            var last = first + 16;
            return LongRangeName(layer, first, last);
        }

        /// <summary>
        /// Only the bank's first entry decides the colour: Cue and Path give Green, and other
        /// regularities use the master default table with None as the fallback.
        /// </summary>
        public static LedColourType DefaultBankColour(this IAssignerLayer layer, int bankRegular) {
            int regular;
            AssignerRegularity regularity;
            int index = AssignerRegularityHelper.ToIndex(AssignerRegularity.BankDisplay, bankRegular);
            var first = index * 16;
            if (layer.GetRegular(first, out regular, out regularity) && regularity != AssignerRegularity.NotSet) {
                if (regularity == AssignerRegularity.Cue || regularity == AssignerRegularity.Path)
                    return LedColourType.Green;
                return ColourConstants.MasterRegularityDefaultColours.TryGetValueOrDefault(regularity, LedColourType.None);
            }
            return LedColourType.None;
        }

        /// <summary>
        /// This is ceiling division, so 33 entries give 2 full banks plus one partial bank, which
        /// makes 3.
        /// </summary>
        public static int NoOfBanks(this IAssignerLayer layer) {
            var num = layer.GetNumberOfRegulars()/16;
            if (layer.GetNumberOfRegulars()%16 != 0)
                num++;
            return num;
        }

        /// <summary>
        /// A layer that mixes regularities is named MiscBankName.
        /// </summary>
        public static string DefaultLayerName(this IAssignerLayer layer) {
            return layer.RangeName(0, layer.GetNumberOfRegulars());
        }
    }
}
