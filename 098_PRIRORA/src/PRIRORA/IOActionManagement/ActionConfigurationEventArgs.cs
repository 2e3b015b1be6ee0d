/*
 * Event data that carries one integer index, fixed at construction and read through Index.
 */
using System;

namespace PRIRORA.IOActionManagement
{
    public class ActionConfigurationEventArgs : EventArgs
    {
        private readonly int index;

        public ActionConfigurationEventArgs(int index)
        {
            this.index = index;
        }

        public int Index => index;
    }
}
