/*
 * Immutable event data for a rename, carrying the old and new name, both fixed when the object is
 * constructed.
 */
using System;

namespace PRIRORA.DanteDotNet
{
    public class RenameEventArgs : EventArgs
    {
        private readonly string oldName;
        private readonly string newName;

        public RenameEventArgs(string oldName, string newName)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        public string OldName => oldName;
        public string NewName => newName;
    }
}
