/*
 * Holds a cancel request's state, starting as Pending and changeable by any holder, plus event
 * arguments whose state is fixed when they are created.
 */
using System;

namespace PRIRORA.ProjectLib {
    public class CancelRequest {
        private CancelRequestState state;

        public CancelRequest() { State = CancelRequestState.Pending; }

        public CancelRequestState State { get => state; set => state = value; }
    }

    public class CancelRequestEventArgs : EventArgs {
        private CancelRequestState state;

        public CancelRequestEventArgs(CancelRequestState state) { State = state; }

        public CancelRequestState State { get => state; private set => state = value; }
    }
}
