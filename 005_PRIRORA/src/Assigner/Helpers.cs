/*
 * Two sealed, immutable generic pairs that each hold a control value and a function value and
 * compare by value. Each class sets both fields once in its constructor and exposes them through
 * read-only properties. Each also overrides Equals, GetHashCode and ToString, so pairs can serve
 * as dictionary keys or set members. The debugger attributes hide the backing fields and step over
 * these members.
 */
using System.Collections.Generic;

namespace Assigner
{
    internal sealed class ControlFunctionPair<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 mControl;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 mFunction;
        [System.Diagnostics.DebuggerHidden]
        public ControlFunctionPair(T0 control, T1 function)
        {
            mControl = control;
            mFunction = function;
        }

        public T0 control
        {
            get
            {
                return mControl;
            }
        }

        public T1 function
        {
            get
            {
                return mFunction;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var other = value as ControlFunctionPair<T0, T1>;
            // Equal only to another pair of the same closed generic type whose two components both
            // match under the default comparers, which also treat two null components as equal.
            return other != null && EqualityComparer<T0>.Default.Equals(mControl, other.mControl) && EqualityComparer<T1>.Default.Equals(mFunction, other.mFunction);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes a fixed seed with each component hash in turn, so swapping control and
            // function usually changes the hash; unchecked lets the constant product, which
            // exceeds the int range, compile.
            return (unchecked(1899156865 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(mControl)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(mFunction);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces, and a null component formats as empty text,
            // e.g. control 3 and function null give "{ control = 3, function =  }".
            return string.Format(null, "{{ control = {0}, function = {1} }}", new object[]
            {
                mControl != null ? mControl.ToString() : null,
                mFunction != null ? mFunction.ToString() : null
            });
        }
    }
    /// <summary>
    /// Same shape as ControlFunctionPair, with shorter names and a different hash seed; an instance
    /// of one type never equals an instance of the other.
    /// </summary>
    internal sealed class CtrlFnPair<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 mCtrl;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 mFn;
        [System.Diagnostics.DebuggerHidden]
        public CtrlFnPair(T0 ctrl, T1 fn)
        {
            mCtrl = ctrl;
            mFn = fn;
        }
        public T0 ctrl
        {
            get
            {
                return mCtrl;
            }
        }
        public T1 fn
        {
            get
            {
                return mFn;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var other = value as CtrlFnPair<T0, T1>;
            return other != null && EqualityComparer<T0>.Default.Equals(mCtrl, other.mCtrl) && EqualityComparer<T1>.Default.Equals(mFn, other.mFn);
        }
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            return (unchecked(-881103925 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(mCtrl)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(mFn);
        }
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            return string.Format(null, "{{ ctrl = {0}, fn = {1} }}", new object[]
            {
                mCtrl != null ? mCtrl.ToString() : null,
                mFn != null ? mFn.ToString() : null
            });
        }
    }
}
