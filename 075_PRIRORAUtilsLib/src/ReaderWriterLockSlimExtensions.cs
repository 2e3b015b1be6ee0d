// 075_PRIRORAUtilsLib/src/ReaderWriterLockSlimExtensions.cs
using System;
using System.Threading;
namespace PRIRORA.UtilsLib
{
    public static class ReaderWriterLockSlimExtensions
    {
        /// <summary>Holds the read lock until the result is disposed.</summary>
        public static IDisposable Read(this ReaderWriterLockSlim rwLock) { rwLock.EnterReadLock(); return new Scope(rwLock.ExitReadLock); }
        /// <summary>
        /// Holds the read lock until the result is disposed; <paramref name="holder"/> (may be null) names who takes
        /// it, in the error when the lock cannot be taken (the event manager, 069, names each of its readers).
        /// </summary>
        public static IDisposable Read(this ReaderWriterLockSlim rwLock, string holder)
        {
            try { rwLock.EnterReadLock(); }
            catch (LockRecursionException e) when (holder != null) { throw new LockRecursionException($"{holder}: {e.Message}", e); }
            return new Scope(rwLock.ExitReadLock);
        }
        /// <summary>Holds the write lock until the result is disposed.</summary>
        public static IDisposable Write(this ReaderWriterLockSlim rwLock) { rwLock.EnterWriteLock(); return new Scope(rwLock.ExitWriteLock); }
        /// <summary>
        /// Holds the write lock until the result is disposed; <paramref name="holder"/> (may be null) names who takes
        /// it, in the error when the lock cannot be taken.
        /// </summary>
        public static IDisposable Write(this ReaderWriterLockSlim rwLock, string holder)
        {
            try { rwLock.EnterWriteLock(); }
            catch (LockRecursionException e) when (holder != null) { throw new LockRecursionException($"{holder}: {e.Message}", e); }
            return new Scope(rwLock.ExitWriteLock);
        }
        private sealed class Scope : IDisposable
        {
            private Action exit;
            public Scope(Action exit) { this.exit = exit; }
            public void Dispose() { Action a = exit; exit = null; a?.Invoke(); }
        }
    }
}
