/*
 * Pairs a delegate with an arbitrary context object, both set once through private setters in the
 * constructor and cleared only by Dispose.
 */
using System;

namespace DanteDotNet
{
    /// <summary>
    /// Holds an <see cref="Action"/> together with the context it belongs to.
    /// </summary>
    internal sealed class ContextualAction : IDisposable
    {
        private Action _action;

        private object _context;

        public ContextualAction(Action action, object context)
        {
            Action = action;
            Context = context;
        }

        public Action Action
        {
            get
            {
                return _action;
            }
            private set
            {
                _action = value;
            }
        }

        public object Context
        {
            get
            {
                return _context;
            }
            private set
            {
                _context = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dropping both references lets the delegate and context be collected, and the getters
        /// return null afterwards. A repeated call just assigns null again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Action = null;
                Context = null;
            }
        }
    }
}
