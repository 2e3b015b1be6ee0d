/*
 * Event data that carries one optional FileCommand, fixed at construction and exposed read-only
 * through Command; null is allowed.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public class CommandProgressEventArgs : EventArgs
    {
        private readonly FileCommand? cmd;

        public CommandProgressEventArgs(FileCommand? cmd)
        {
            this.cmd = cmd;
        }

        public FileCommand? Command
        {
            get { return cmd; }
        }
    }
}
