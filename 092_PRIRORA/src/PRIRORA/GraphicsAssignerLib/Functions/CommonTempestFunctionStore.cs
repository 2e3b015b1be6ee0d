using System;
using System.Collections.Generic;

using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.Functions;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Functions
{
    /// <summary>
    /// Process-wide caches, so every caller asking for the same colour or format gets the same
    /// function instance.
    /// </summary>
    public static class CommonTempestFunctionStore
    {
        /// <summary>
        /// A dictionary of function ids for colour functions that we use, keyed by the colour for looking up.
        /// </summary>
        private static readonly Dictionary<LedColourType, ColourFunction> colourIdDictionary =
            new Dictionary<LedColourType, ColourFunction>();

        /// <summary>
        /// A dictionary of function ids for regular format displays, keyed by a tuple of: regularity, regular, format, and master.
        /// </summary>
        private static readonly Dictionary<Tuple<AssignerRegularity, int, string, bool>, RegularFormatDisplayFunction> regularFormatIdDictionary =
            new Dictionary<Tuple<AssignerRegularity, int, string, bool>, RegularFormatDisplayFunction>();

        private static readonly object regularFormatLock = new object();
        private static readonly object colourLock = new object();

        /// <summary>
        /// Returns an instantiated AssignerFunctionId for a colour function for the colour specified.
        /// (The AssignerFunction is cached in a dictionary for later retrieval)
        /// </summary>
        /// <param name="colour"></param>
        /// <returns></returns>
        public static FunctionId GetColourFunctionId(LedColourType colour)
        {
            ColourFunction colourFunction;
            // Lookup and insertion happen under one lock, so concurrent callers never create
            // duplicates.
            lock (colourLock)
            {
                if (!colourIdDictionary.TryGetValue(colour, out colourFunction))
                {
                    // The name depends only on the colour, so each colour gets exactly one
                    // function.
                    colourFunction = new ColourFunction("Colour." + colour, AssignerRegularity.Assignable, 0, 0, colour);
                    colourIdDictionary.Add(colour, colourFunction);
                }
            }

            return colourFunction.Id;
        }

        /// <summary>
        /// As below, for a path that is not a master (026's layer manager and strip groups), three digits unless a format
        /// is given.
        /// </summary>
        public static FunctionId GetRegularFormatDisplayFunction(AssignerRegularity regularity, int regular, string format = "{0:000}")
        {
            return GetRegularFormatDisplayFunction(regularity, regular, format, false);
        }

        /// <summary>
        /// Returns an instantiated AssignerFunctionId for a regular index number formatted in the provided format.
        /// (The AssignerFunction is cached in a dictionary for later retrieval)
        /// </summary>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="format"></param>
        /// <param name="master"></param>
        /// <returns></returns>
        public static FunctionId GetRegularFormatDisplayFunction(AssignerRegularity regularity, int regular,
            string format, bool master)
        {
            // The key includes regularity and regular, but the name does not; for example,
            // regulars 1 and 2 with the same format and master share the same name and differ only
            // in their ids.
            var id = new Tuple<AssignerRegularity, int, string, bool>(regularity, regular, format, master);
            RegularFormatDisplayFunction regularFormatDisplayFunction;
            lock (regularFormatLock)
            {
                if (!regularFormatIdDictionary.TryGetValue(id, out regularFormatDisplayFunction))
                {
                    regularFormatDisplayFunction = new RegularFormatDisplayFunction("RegularFormatDisplay.." + format + "." + master,
                        regularity, regular, 0, format, master);
                    regularFormatIdDictionary.Add(id, regularFormatDisplayFunction);
                }
            }

            return regularFormatDisplayFunction.Id;
        }
    }
}
