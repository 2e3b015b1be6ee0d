/*
 * Formats named DSP objects as "name (object)" with names padded to a common width, so a list of
 * them lines up in columns. The static overload measures the longest domain name in the list and
 * builds an instance whose Justification holds that length. It then maps each element through the
 * instance overload.
 */
namespace DspIO
{
    using PRIRORA.DspIO;
    using PRIRORA.DspIO.Diagnostics;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;

    internal class NamedDspFormatter
    {
        private ushort justification;

        public ushort Justification
        {
            get
            {
                return this.justification;
            }

            set
            {
                this.justification = value;
            }
        }

        public string SplitFunction<TDspObject>(NamedDsp<TDspObject> element)
            where TDspObject : class, IRoutable
        {
            string name = element.DomainName.ToString();
            // Example: with Justification 6, the name mic gets 3 spaces and becomes "mic    (obj)"
            // after the fixed space before the parenthesis; a name of width 6 or more gets no
            // padding.
            int requiredLength = this.Justification - name.Length;
            string padding = requiredLength > 0 ? new string(' ', requiredLength) : string.Empty;

            return string.Format("{0}{1} ({2})", name, padding, element.DspObject);
        }

        public static IEnumerable<string> SplitFunction<TDspObject>(IList<NamedDsp<TDspObject>> domains)
            where TDspObject : class, IRoutable
        {
            PriroraAssert.Assert(domains != null);
            PriroraAssert.Assert(domains.ForAll(d => d != null));

            string longestName =
                Helper.Longest(from domain in domains select domain.DomainName.ToString());

            var alignment = new NamedDspFormatter { Justification = (ushort)longestName.Length };

            // The result is lazy: the strings are built when the caller enumerates it.
            return from domain in domains select alignment.SplitFunction(domain);
        }
    }
}
