/*
 * Event arguments wrapping one ServerCommandData, read-only after construction, whose text form is
 * the wrapped data's ToString.
 */
using System;

namespace PRIRORA.ProjectLib {
    public class ServerCommandDataEventArgs : EventArgs {
        public ServerCommandDataEventArgs(ServerCommandData serverCommandData) {
            Data = serverCommandData;
        }

        public ServerCommandData Data { get; }

        public override string ToString() {
            return Data.ToString();
        }
    }
}
