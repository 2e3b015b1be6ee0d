/*
 * Display text with a long name (the base Value), a short name and an optional format suffix.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class NameValueDisplayText : ValueDisplayText, IRepresentsNameValue
    {
        /// <summary>
        /// Starts empty and the setter rejects null, so LongNameWithFormatComponent can read Length
        /// safely.
        /// </summary>
        private string formatComponent = string.Empty;
        private readonly string shortName;

        public NameValueDisplayText(string longName, string shortName)
            : base(longName)
        {
            PriroraAssert.Assert(longName != null);
            PriroraAssert.Assert(shortName != null);

            this.shortName = shortName;
        }

        public string LongName => Value;

        public string ShortName => shortName;

        public string FormatComponent
        {
            get { return formatComponent; }
            set
            {
                PriroraAssert.Assert(value != null);
                formatComponent = value;
            }
        }

        /// <summary>
        /// Joins with one space only when a suffix is set: "Gain" with "dB" gives "Gain dB", and
        /// with no suffix gives just "Gain".
        /// </summary>
        public string LongNameWithFormatComponent => FormatComponent.Length <= 0 ? LongName : LongName + " " + FormatComponent;

        public override string ToString()
        {
            return LongName;
        }
    }
}
