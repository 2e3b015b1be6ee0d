/*
 * Pairs source and destination validated nodes by position and reports whether each pair can be
 * routed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal class TextFileManagerPaneEditor : INetDecoratable
    {
        public TreeNodeStackPaneEditor Source { get; private set; }
        public TreeNodeStackPaneEditor Dest { get; private set; }

        /// <summary>
        /// True when both nodes exist, the source is Ok, and the destination is either Ok or marked
        /// ReplacesExistingRoute.
        /// </summary>
        public bool ViewClientAndSplitFunction => this.Source != null && this.Dest != null && this.Source.Result == Result.Ok && (this.Dest.Result == Result.Ok || this.DeleteMenuAndSplitFunction);
        public bool DeleteMenuAndSplitFunction => this.Dest != null && this.Dest.Result == Result.ReplacesExistingRoute;

        public static IEnumerable<TextFileManagerPaneEditor> CloneConditionAndSplitFunction(ReferenceManagerPaneEditor sourceResults, AssistantLayoutPaneEditor destResults)
        {
            PriroraAssert.Assert(sourceResults != null);
            PriroraAssert.Assert(destResults != null);
            // Zip pairs the flattened lists by index and stops at the shorter one, so 3 sources
            // and 2 destinations give only 2 pairs. No pairs are built until the result is
            // enumerated.
            return sourceResults.FlattenedAddresses.Zip(destResults.FlattenedAddresses, (source, dest) =>
                new TextFileManagerPaneEditor()
                {
                    Source = source,
                    Dest = dest
                });
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ValidatedAddressPair").Append(" ")
                .Append("[").Append(this.Source).Append("]")
                .Append("[").Append(this.Dest).Append("]")
                .ToString();
        }

        /// <summary>
        /// Shows each side as the domain found for its address. Both Source and Dest must be set,
        /// since their Address is read directly.
        /// </summary>
        public string ToDecoratedString(DecoratedStringFlags flags)
        {
            return new StringBuilder()
                .Append("ValidatedAddressPair").Append(" ")
                .Append("[").Append(NetManager.Instance.Domains.Lookup(this.Source.Address)).Append("]")
                .Append("[").Append(NetManager.Instance.Domains.Lookup(this.Dest.Address)).Append("]")
                .ToString();
        }
    }
}
