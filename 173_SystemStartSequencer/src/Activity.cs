/*
 * Holds an immutable pair of values, one of each generic type, with value equality: two pairs are
 * equal only when both fields match under the default comparers, and the hash combines both fields
 * the same way. This lets pairs be used as dictionary keys.
 */
using System;
using System.Collections.Generic;

namespace SystemStartSequencer
{
    internal sealed class Activity<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 m_xElement;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 m_Attribute;

        [System.Diagnostics.DebuggerHidden]
        public Activity(T0 xElement, T1 attribute)
        {
            this.m_xElement = xElement;
            this.m_Attribute = attribute;
        }

        public T0 xElement
        {
            get
            {
                return this.m_xElement;
            }
        }

        public T1 attribute
        {
            get
            {
                return this.m_Attribute;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object obj)
        {
            // The as cast yields null for any other type, including a pair with other type
            // arguments, so those compare unequal instead of throwing.
            Activity<T0, T1> other = obj as Activity<T0, T1>;
            return other != null && EqualityComparer<T0>.Default.Equals(this.m_xElement, other.m_xElement) && EqualityComparer<T1>.Default.Equals(this.m_Attribute, other.m_Attribute);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Starts from a fixed seed and folds in each field's default hash in field order, so
            // equal pairs hash alike.
            return (unchecked(976970602 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(this.m_xElement)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.m_Attribute);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // A null field prints as empty text, because string.Format shows null arguments as
            // empty.
            return string.Format((IFormatProvider) null, "{{ xElement = {0}, attribute = {1} }}", (object) ((object) this.m_xElement != null ? this.m_xElement.ToString() : (string) null), (object) ((object) this.m_Attribute != null ? this.m_Attribute.ToString() : (string) null));
        }
    }
}
