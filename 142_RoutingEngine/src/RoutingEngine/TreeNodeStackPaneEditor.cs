/*
 * A mutable pair of an address and its validation Result. ToString prints the address followed by
 * the result in brackets.
 */
using System;
using System.Linq;
using System.Text;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    internal class TreeNodeStackPaneEditor
    {
        public Address Address { get; set; }
        public Result Result { get; set; }

        public override string ToString()
        {
            return new StringBuilder()
                .Append(this.Address).Append(" [").Append(this.Result).Append("]")
                .ToString();
        }
    }
}
