/*
 * Carries a list of strings as an event value. It can pick the longest entry within a length
 * limit, and its clone gets its own list. FunctionLabelStringListValueEventArgs is registered as a
 * subtype for both serializers.
 */
using ProtoBuf;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    [KnownType(typeof(FunctionLabelStringListValueEventArgs))]
    [ProtoInclude(100, typeof(FunctionLabelStringListValueEventArgs))]
    public class StringListValueEventArgs : ValueEventArgs {
        public StringListValueEventArgs(List<string> stringListValue) {
            StringListValue = stringListValue;
        }

        public StringListValueEventArgs() {
            StringListValue = null;
        }

        [DataMember, ProtoMember(1)]
        public List<string> StringListValue { get; set; }

        public string LongestString() {
            // int.MaxValue means no length limit in practice.
            return StringNotLongerThan(int.MaxValue);
        }

        /// <summary>
        /// Keeps the first string that is strictly longer than the best so far and at most maxChars
        /// long, so ties go to the earlier string. Example: ["ab","cde","fg"] with a limit of 2
        /// gives "ab". A null list, or no string that fits, gives an empty string.
        /// </summary>
        public string StringNotLongerThan(int maxChars) {
            return StringListValue == null
                ? string.Empty
                : StringListValue.Aggregate(string.Empty, (longestSoFar, curLegend) => curLegend.Length > longestSoFar.Length && curLegend.Length <= maxChars ? curLegend : longestSoFar);
        }

        /// <summary>
        /// After the base clone, the copy gets its own list holding the same strings. Adding or
        /// removing items on one object then leaves the other alone.
        /// </summary>
        public override object Clone() {
            var slresult = base.Clone() as StringListValueEventArgs;
            if (StringListValue != null) {
                slresult.StringListValue = new List<string>(StringListValue.Count);
                StringListValue.ForEach(item => slresult.StringListValue.Add(item));
            }

            return slresult;
        }

        public override string ToString() {
            // Marks a null list in the text so it can be told apart from an empty one.
            return StringListValue == null
                ? base.ToString() + " (null list)"
                : base.ToString() + " " + StringListValue.AsString();
        }
    }
}
