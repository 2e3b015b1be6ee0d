/*
 * An immutable generic pair of a control and a name, with value equality, a matching hash and a
 * readable text form.
 */
namespace SetupMenu.ViewModels.Broadcast {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    internal sealed class ControlAndName<T0, T1> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 captionSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 urlInitialized;
        [DebuggerHidden]
        public ControlAndName(T0 captionSet, T1 urlInitialized) {
            this.captionSet = captionSet;
            this.urlInitialized = urlInitialized;
        }
        public T0 Control {
            get {
                return captionSet;
            }
        }
        public T1 Name {
            get {
                return urlInitialized;
            }
        }
        [DebuggerHidden]
        public override bool Equals(object value) {
            ControlAndName<T0, T1> d = value as ControlAndName<T0, T1>;
            // A null argument or an argument of any other type compares unequal, and the members
            // are compared with their default comparers.
            return d != null && EqualityComparer<T0>.Default.Equals(captionSet, d.captionSet) && EqualityComparer<T1>.Default.Equals(urlInitialized, d.urlInitialized);
        }
        [DebuggerHidden]
        public override int GetHashCode() {
            // Uses the same default comparers as Equals, so pairs that compare equal always give
            // the same hash.
            return (unchecked(1190561622 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(captionSet)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(urlInitialized);
        }
        [DebuggerHidden]
        public override String ToString() {
            // String.Format writes a null member as empty text, so a pair of 3 and null prints as
            // "{ Control = 3, Name =  }".
            return String.Format(null, "{{ Control = {0}, Name = {1} }}", new Object[]{captionSet != null ? captionSet.ToString() : null, urlInitialized != null ? urlInitialized.ToString() : null});
        }
    }
}
