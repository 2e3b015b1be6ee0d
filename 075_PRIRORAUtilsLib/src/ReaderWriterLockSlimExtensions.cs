// 075_PRIRORAUtilsLib/src/ReaderWriterLockSlimExtensions.cs
using System;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public static class ReaderWriterLockSlimExtensions
    {
        /// <summary>Holds the read lock until the result is disposed.</summary>
        public static IDisposable Read(this ReaderWriterLockSlim rwLock) { rwLock.EnterReadLock(); return new Scope(rwLock.ExitReadLock); }
        /// <summary>Holds the write lock until the result is disposed.</summary>
        public static IDisposable Write(this ReaderWriterLockSlim rwLock) { rwLock.EnterWriteLock(); return new Scope(rwLock.ExitWriteLock); }
        private sealed class Scope : IDisposable
        {
            private Action exit;
            public Scope(Action exit) { this.exit = exit; }
            public void Dispose() { Action a = exit; exit = null; a?.Invoke(); }
        }
    }
}
