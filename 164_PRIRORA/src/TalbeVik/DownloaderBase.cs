/*
 * Base for a single update download that owns one WebClient and one watchdog timer. A subclass
 * starts a request with StartDownloadingString or StartDownloading, which arms the watchdog for 10
 * seconds. Each progress event re-arms it. A completion stops the timer, runs the subclass hook
 * and asks the owner to remove and dispose this object. If the timer fires first, the request is
 * cancelled, the timeout hook runs and the object is removed the same way. Every handler works
 * under _disposedLock and does nothing once _disposed is set.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using PRIRORA.TalbeVik.SoftwareUpdate;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    using PRIRORA.Severity;

    // DownloaderBase

    internal abstract class DownloaderBase : IDisposable
    {
        /// <summary>
        /// Allowed silence in milliseconds. It applies both to the time before the first progress
        /// event and to each gap between progress events.
        /// </summary>
        const int DownloadDataWatchdogTimeOutMS = 10000;

        private readonly object _disposedLock = new object();
        private readonly SoftwareUpdateDownloader _owner;
        private Timer _watchdogTimer;
        private WebClient _webClient;
        private bool _disposed;

        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource( "SoftwareUpdateWorker", SourceLevels.Information );

        private SoftwareUpdateDownloader SoftwareUpdateDownloader
        {
            get
            {
                return _owner;
            }
        }

        protected DownloaderBase( SoftwareUpdateDownloader owner )
        {
            _owner = owner;

            // This constructor leaves the timer with an infinite due time, so it does not fire
            // until one of the Start methods calls Change.
            _watchdogTimer = new Timer( WatchdogTimerCallback );

            _webClient = new WebClient();
            _webClient.DownloadStringCompleted += WebClient_DownloadStringCompleted;
            _webClient.DownloadDataCompleted += WebClient_DownloadDataCompleted;
            _webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
        }

        #region `IDisposable` implementation
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        // 'Protected' implementation of Dispose pattern.
        protected virtual void Dispose( bool disposing )
        {
            // Only the disposing path releases the timer and WebClient. Setting _disposed makes
            // every later handler a no-op.
            if ( disposing && !_disposed )
            {
                lock ( _disposedLock )
                {
                    _watchdogTimer.Dispose();
                    _watchdogTimer = null;

                    _webClient.Dispose();
                    _webClient = null;

                    _disposed = true;
                }
            }
        }

        #endregion

        protected void StartDownloadingString( Uri uri )
        {
            lock ( _disposedLock )
            {
                if ( !_disposed )
                {
                    // A period of -1 makes the timer one-shot, firing once after the timeout
                    // unless it is re-armed or stopped.
                    _watchdogTimer.Change( DownloadDataWatchdogTimeOutMS, -1 );
                    _webClient.DownloadStringAsync( uri );
                }
            }
        }

        protected void StartDownloading( Uri uri )
        {
            lock ( _disposedLock )
            {
                if ( !_disposed )
                {
                    _watchdogTimer.Change( DownloadDataWatchdogTimeOutMS, -1 );
                    _webClient.DownloadDataAsync( uri );
                }
            }
        }

        protected virtual void OnDownloadStringCompleted( DownloadStringCompletedEventArgs e )
        {
            // Empty
        }

        protected virtual void OnDownloadDataCompleted( DownloadDataCompletedEventArgs e )
        {
            // Empty
        }

        protected virtual void OnDownloadProgressChanged( DownloadProgressChangedEventArgs e )
        {
            // Empty
        }

        protected virtual void DownloadDataWatchdogTimerTimedOut()
        {
            // Empty
        }

        void WebClient_DownloadStringCompleted( object sender, DownloadStringCompletedEventArgs e )
        {
            lock ( _disposedLock )
            {
                if ( !_disposed )
                {
                    // Due time -1 stops the watchdog, so a finished download cannot also be
                    // reported as timed out.
                    _watchdogTimer.Change( -1, -1 );

                    OnDownloadStringCompleted( e );

                    // RemoveDownloader disposes this object while _disposedLock is held. Monitor
                    // locks are re-entrant, so Dispose can take the same lock on this thread.
                    SoftwareUpdateDownloader.RemoveDownloader( this );
                }
            }
        }

        void WebClient_DownloadDataCompleted( object sender, DownloadDataCompletedEventArgs e )
        {
            lock ( _disposedLock )
            {
                if ( !_disposed )
                {
                    _watchdogTimer.Change( -1, -1 );

                    OnDownloadDataCompleted( e );

                    SoftwareUpdateDownloader.RemoveDownloader( this );
                }
            }
        }

        void WebClient_DownloadProgressChanged( object sender, DownloadProgressChangedEventArgs e )
        {
            lock ( _disposedLock )
            {
                if ( !_disposed )
                {
                    // Re-arming on each progress event lets a long but active download run past
                    // the 10-second limit.
                    _watchdogTimer.Change( DownloadDataWatchdogTimeOutMS, -1 );

                    OnDownloadProgressChanged( e );
                }
            }
        }

        void WatchdogTimerCallback( Object state )
        {
            try
            {
                // The watchdog callback runs on a thread-pool thread, and this name is cleared
                // again in the finally block.
                ThreadManager.AddAndSetDebugName( "SoftwareUpdateWorker.DownloadDataWatchdogTimerTimedOut" );

                lock ( _disposedLock )
                {
                    if ( !_disposed )
                    {
                        _webClient.CancelAsync();

                        DownloadDataWatchdogTimerTimedOut();

                        // Once removed, this object is disposed. Any completion event that arrives
                        // afterwards sees _disposed and does not reach the subclass.
                        SoftwareUpdateDownloader.RemoveDownloader( this );
                    }
                }
            }
            catch ( Exception ex )
            {
                ( (TraceSource) _traceSource ).TraceEvent( TraceEventType.Error, 0, string.Format( "DownloadDataWatchdogTimerTimedOut failed with {0}", ex ) );

                // An exception escaping a thread-pool callback ends the process. It is only
                // rethrown when that behaviour is configured.
                if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }

    // End of File
}
