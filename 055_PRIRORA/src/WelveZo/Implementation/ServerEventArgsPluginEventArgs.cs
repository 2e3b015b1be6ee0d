namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.Linq;

    internal class ServerEventArgsPluginEventArgs
    {
        #region Declaration Section

        private readonly uint multiPartId;
        private readonly IEnumerable<byte>[] bodies;

        #endregion

        #region Constructor(s)

        internal ServerEventArgsPluginEventArgs(uint multiPartId, uint multiPartTotal)
        {
            this.multiPartId = multiPartId;
            // One slot per part, all null at first. A total of 0 gives an empty array, so
            // ResolveTreeNode is true at once.
            this.bodies = new IEnumerable<byte>[multiPartTotal];
        }

        #endregion

        #region Properties

        internal uint MultiPartId
        {
            get { return this.multiPartId; }
        }

        internal IEnumerable<byte>[] Bodies
        {
            get { return this.bodies; }
        }

        internal bool ResolveTreeNode
        {
            // True once every part has arrived.
            get { return this.Bodies.All(part => part != null); }
        }

        #endregion

        #region Methods

        internal void PublishQueue(uint partIndex, IEnumerable<byte> bodyPart)
        {
            // An index past the total, or a part that has already arrived, is ignored. The first
            // copy of a part is kept.
            if (partIndex < this.Bodies.Length && this.Bodies[partIndex] == null)
            {
                this.Bodies[partIndex] = bodyPart;
            }
        }

        #endregion
    }
}
