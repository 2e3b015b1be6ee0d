/*
 * Holds an action and an associated context object, and releases both references when disposed.
 */
namespace DanteDotNet
{
    using System;

    internal sealed class StubOptionsPaneEditor : IDisposable
    {
        private Action action;

        private object context;

        public StubOptionsPaneEditor(Action action, object context)
        {
            Action = action;
            Context = context;
        }

        public Action Action
        {
            get => action;

            private set
            {
                action = value;
            }
        }

        public object Context
        {
            get => context;

            private set
            {
                context = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// This only drops the references and never invokes the action, so calling Dispose again
        /// just sets them to null once more.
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
