/*
 * Builds the audio format lookup tables once, in the static constructor. It keeps an ordered list
 * of formats for the picker, which depends on the speaker options. It also keeps two-way maps
 * between each FormatName and the FormatId built from its description text and its NumComponents
 * attribute. Every later call only reads these tables.
 */
namespace PRIRORA.ConfigImportExport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;
    using Options;

    public static class FormatUtilities
    {
        /// <summary>
        /// Format enums that we support in the order we want them listed in the picker.
        /// </summary>
        private static readonly List<FormatName> s_supportedFormats;

        /// <summary>
        /// Format lookup table
        /// </summary>
        private static readonly Dictionary<FormatName, FormatId> s_formats;
        private static readonly Dictionary<FormatId, FormatName> s_formatIds;

        static FormatUtilities()
        {
            // The five base formats are always offered, and the side and top speaker options
            // append more in this order. For example, with both options on the picker lists 11
            // formats, ending with 7.1, 5.1.2, 5.1.4, 7.1.2, 7.1.4 and 4.0.4; with only top
            // speakers it lists 8.
            s_supportedFormats = new List<FormatName>
            {
                FormatName.Mono,
                FormatName.Stereo,
                FormatName.LCR,
                FormatName.FourNought,
                FormatName.FiveOne,
            };
            if (Options.SupportsSideSpeakers)
            {
                s_supportedFormats.AddRange(new[] {FormatName.SevenOne});
            }
            if (Options.SupportsTopSpeakers)
            {
                s_supportedFormats.AddRange(new[] {FormatName.FiveOneTwo, FormatName.FiveOneFour});
                if (Options.SupportsSideSpeakers)
                {
                    s_supportedFormats.AddRange(new[] {FormatName.SevenOneTwo, FormatName.SevenOneFour});
                }

                s_supportedFormats.AddRange(new[] {FormatName.FourZeroFour});
            }

            s_formats = new Dictionary<FormatName, FormatId>();
            s_formatIds = new Dictionary<FormatId, FormatName>();
            // The maps are filled for every enum value, not only the supported ones, so
            // GetFormatName can resolve any known format. A value with no NumComponents attribute
            // gives 0 and trips the assert.
            var values = Enum.GetValues(typeof(FormatName)).Cast<FormatName>();
            foreach (FormatName value in values)
            {
                int n = value.GetNumComponents();
                PriroraAssert.Assert(n > 0, "FormatUtilities: No NumComponents attribute specified for format " + value);
                FormatId id = new FormatId(value.ToDescription(), n);
                s_formats[value] = id;
                s_formatIds[id] = value;
            }
        }

        /// <summary>
        /// The number of items per page in the config import/export UI
        /// </summary>
        public static int PathFormatsPageSize
        {
            // Broadcast family consoles show 8 items per page; all others show 5.
            get { return Options.IsBroadcastFamily ? 8 : 5; }
        }

        /// <summary>
        /// Gets the FormatId for the specified FormatName.
        /// </summary>
        public static FormatId GetFormatId(FormatName formatName)
        {
            return s_formats.FirstOrDefault(kvp => kvp.Key == formatName).Value;
        }

        /// <summary>
        /// Gets the FormatName for the specified FormatId.
        /// </summary>
        public static FormatName GetFormatName(FormatId formatId)
        {
            if (formatId == null)
                throw new Exception("FormatUtilities | GetFormatName format ID should not be null.");

            FormatName retVal;
            // An unknown ID trips the assert and, if execution continues, returns
            // FormatName.Invalid.
            if (!s_formatIds.TryGetValue(formatId, out retVal))
            {
                retVal = FormatName.Invalid;
                PriroraAssert.Assert(false, "FormatUtilities.GetFormatName received unsupported ID: " + formatId);
            }
            return retVal;
        }

        /// <summary>
        /// Gets the list of supported formats (FormatName).
        /// </summary>
        public static IReadOnlyList<FormatName> FormatNamesList
        {
            // Returns the same list instance the static constructor built, exposed as read-only.
            get { return s_supportedFormats; }
        }
    }
}
