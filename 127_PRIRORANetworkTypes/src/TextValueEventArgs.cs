/*
 * Carries a text string as an event value, with ordinal exact-type equality and a display form
 * that never returns null. TempTextValueEventArgs is registered as a protobuf subtype under tag
 * 100.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    [ProtoInclude(100, typeof(TempTextValueEventArgs))]
    public class TextValueEventArgs : ValueEventArgs {
        public TextValueEventArgs() { }

        public TextValueEventArgs(string txtValue) {
            TxtValue = txtValue;
        }

        public TextValueEventArgs(TextValueEventArgs e) {
            // Copies only the text, not base fields such as the surface id.
            TxtValue = e.TxtValue;
        }

        [DataMember, ProtoMember(1)]
        public string TxtValue { get; private set; }

        public bool Equals(TextValueEventArgs other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (other.GetType() != GetType()) {
                return false;
            }

            // Ordinal comparison, so case matters; two null texts are equal.
            return string.Equals(TxtValue, other.TxtValue, System.StringComparison.Ordinal);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }

            return Equals(obj as TextValueEventArgs);
        }

        public override int GetHashCode() {
            return TxtValue == null ? 0 : TxtValue.GetHashCode();
        }

        public override string ToString() {
            // Wraps the text in quotes with no space after the base text; a null text gives empty
            // quotes.
            return base.ToString() + "\"" + TxtValue + "\"";
        }

        public override string ToDisplayString() {
            // A null text shows as an empty string.
            return TxtValue ?? string.Empty;
        }
    }
}
