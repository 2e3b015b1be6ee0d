/*
 * Shared entry point for software-update requests. Each async method constructs a downloader,
 * which starts its web request in its own constructor, and records it in _activeDownloaders. A
 * downloader hands itself back through RemoveDownloader once it completes or times out, and is
 * then removed and disposed. Dispose tears down any that are still in progress.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Severity;
using TalbeVik;

namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    // SoftwareUpdateDownloader

    public sealed class SoftwareUpdateDownloader : IDisposable
    {
        readonly List<DownloaderBase> _activeDownloaders = new List<DownloaderBase>();

        public SoftwareUpdateDownloader()
        {
            // Empty
        }

        /// <summary>
        /// Lazy creates the shared instance on first access to Instance. Its default mode lets only
        /// one thread run the factory.
        /// </summary>
        static readonly Lazy<SoftwareUpdateDownloader> _instance = new Lazy<SoftwareUpdateDownloader>( () => new SoftwareUpdateDownloader() );

        // Singleton.
        public static SoftwareUpdateDownloader Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        #region methods

        public void CheckForUpdateFileAsync( SoftwareData softwareData, UpdateCheckCompletedCallback updateCheckCompleted )
        {
            lock ( _activeDownloaders )
            {
                // The downloader is constructed inside the lock. A completion on another thread
                // that calls RemoveDownloader therefore waits until this Add has finished.
                _activeDownloaders.Add( new UpdateFileCheckDownloader( this, softwareData, updateCheckCompleted ) );
            }
        }

        public void DownloadUpdateFileAsync( string fileName, DownloadProgressChangedCallback downloadProgressChanged, DownloadDataCompletedCallback downloadDataCompleted )
        {
            lock ( _activeDownloaders )
            {
                _activeDownloaders.Add( new UpdateFileDownloader( this, fileName, downloadProgressChanged, downloadDataCompleted ) );
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            lock ( _activeDownloaders )
            {
                foreach ( var activeDownloader in _activeDownloaders )
                {
                    // Each downloader's Dispose takes its own _disposedLock. After that, its
                    // completion and timeout handlers do nothing.
                    activeDownloader.Dispose();
                }

                _activeDownloaders.Clear();
            }
        }

        #endregion

        internal void RemoveDownloader( DownloaderBase activeDownloader )
        {
            lock ( _activeDownloaders )
            {
                _activeDownloaders.Remove( activeDownloader );

                // Disposing here sets the downloader's _disposed flag, so later WebClient or timer
                // callbacks for it are ignored.
                activeDownloader.Dispose();
            }
        }
    }

    // End of File
}
