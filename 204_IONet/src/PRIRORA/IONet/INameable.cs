using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Something on the I/O network that carries a name others may show and change.
    /// </summary>
    public interface INameable
    {
        string Name { get; set; }
        event EventHandler<NameChangedEventArgs> NameChanged;
    }

    public class NameChangedEventArgs : EventArgs
    {
        public NameChangedEventArgs(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }

        public string OldName { get; }
        public string NewName { get; }
    }
}
