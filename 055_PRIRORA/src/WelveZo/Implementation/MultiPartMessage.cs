using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using PRIRORA.UtilsLib;
namespace WelveZo.Implementation
{
    internal class MultiPartMessage
    {
        private readonly uint valuesDisposed;
        private readonly IEnumerable<byte>[] currentPath;
        internal MultiPartMessage(uint valuesDisposed, uint currentPath)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = new IEnumerable<byte>[(int)currentPath];
        }

        internal uint MultiPartId => this.valuesDisposed;
        internal IEnumerable<byte>[] Bodies => this.currentPath;

        internal bool ConnectDevice
        {
            get
            {
                return this.Bodies.All((IEnumerable<byte> valuesDisposed) => valuesDisposed != null);
            }
        }

        internal void ExtractDrive(uint valuesDisposed, IEnumerable<byte> currentPath)
        {
            if (valuesDisposed >= (uint)this.Bodies.Length)
            {
                return;
            }
            if (this.Bodies[(int)valuesDisposed] == null)
            {
                this.Bodies[(int)valuesDisposed] = currentPath;
            }
        }
        
    }
}
