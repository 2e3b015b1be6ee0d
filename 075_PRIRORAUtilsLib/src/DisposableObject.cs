using System;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Base of objects that release what they hold when disposed; derived classes override <see cref="Dispose(bool)"/>.
    /// </summary>
    public abstract class DisposableObject : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
    }
}
