/*
 * Formats domain-named DSP items as one text line each: the domain name, space-padded to the
 * Justification width, then the DSP object in parentheses. The static Format sets the width from
 * the longest domain name in the list, so the names line up in a column, and then maps every item
 * through the instance Format.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

namespace DspIO
{
	using PRIRORA.DspIO;
	using PRIRORA.DspIO.Diagnostics;

    internal class DomainNamedDspFormatter
	{
		public ushort Justification { get; set; }

		public DomainNamedDspFormatter() {}


		public string Format<TDspObject>(DomainNamedDsp<TDspObject> item)
			where TDspObject : class, IRoutable
		{
			var domainName = $"{item.DomainName}";

			// If the name is longer than Justification, diff is negative and no padding is added.
			// Example: Justification 6 and name "Mix" give diff 3, so the line is "Mix" plus 3
			// spaces plus " (obj)".
			var diff = Justification - domainName.Length;
			var pad = diff > 0 ? new string(' ', diff) : string.Empty;

			return $"{domainName}{pad} ({item.DspObject})";
		}


		public static IEnumerable<string> Format<TDspObject>(IList<DomainNamedDsp<TDspObject>> items)
			where TDspObject : class, IRoutable
		{
			PriroraAssert.Assert(items != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(items, x => x != null));

			var domainNames = items.Select(x => $"{x.DomainName}");
			var longest = Helper.Longest(domainNames);
			var formatter = new DomainNamedDspFormatter();
			formatter.Justification =(ushort)longest.Length;
			// Select is lazy, so each line is built only when the caller enumerates the result.
			return items.Select(x => formatter.Format(x));
		}
	}
}
