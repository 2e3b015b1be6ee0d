/*
 * An immutable generic pair of a redundancy rank and a card number, with value equality, hashing
 * and text output.
 */
namespace SetupMenu.ViewModels.Broadcast {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    internal sealed class RedundancyRankAndCardNumber<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 captionSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 urlInitialized;
        [DebuggerHidden]
        public RedundancyRankAndCardNumber(T0 captionSet, T1 urlInitialized) {
            this.captionSet = captionSet;
            this.urlInitialized = urlInitialized;
        }
        public T0 redunancyRank {
            get {
                return captionSet;
            }
        }
        public T1 cardNumber {
            get {
                return urlInitialized;
            }
        }
        [DebuggerHidden]
        public override bool Equals(object value) {
            RedundancyRankAndCardNumber<T0, T1> d = value as RedundancyRankAndCardNumber<T0, T1>;
            // Equal only when the argument is the same closed generic type and both members match
            // under their default comparers. A null argument gives false.
            return d != null && EqualityComparer<T0>.Default.Equals(captionSet, d.captionSet) && EqualityComparer<T1>.Default.Equals(urlInitialized, d.urlInitialized);
        }
        [DebuggerHidden]
        public override int GetHashCode() {
            // Each member's default hash is folded in by the multiplier in turn, starting from a
            // fixed seed, so swapping the two values usually changes the result.
            return (unchecked(1018225674 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(captionSet)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(urlInitialized);
        }
        [DebuggerHidden]
        public override String ToString() {
            // A pair of 1 and 4 prints as "{ redunancyRank = 1, cardNumber = 4 }", and a null
            // member prints as empty text.
            return String.Format(null, "{{ redunancyRank = {0}, cardNumber = {1} }}", new Object[]{captionSet != null ? captionSet.ToString() : null, urlInitialized != null ? urlInitialized.ToString() : null});
        }
    }
}
