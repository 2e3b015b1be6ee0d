/*
 * Starts a background STA thread that runs its own WPF dispatcher loop, and hands that dispatcher
 * back to the thread that created it. The constructor blocks on an auto-reset event until the new
 * thread has captured its dispatcher, so TheDispatcher is set once construction returns. Unhandled
 * exceptions on that dispatcher are traced. They are marked handled unless the process setting
 * says they should terminate the process.
 */
using System;
using System.Windows.Threading;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.DispatcherUtils
{
    public class LocalDispatcherCreator
    {
        public Dispatcher TheDispatcher => mDispatcher;
        public LocalDispatcherCreator( string name )
        {
            CreateDispatcher( name );

            // This holds because CreateDispatcher waits for the worker's signal, which is only
            // sent after mDispatcher is assigned.
            PriroraAssert.Assert( TheDispatcher != null, "LocalDispatcherCreator() failed to create dispatcher for " + name );
        }

        private void CreateDispatcher(string name)
        {
            mName = name;

            var t = new System.Threading.Thread( StartSTAThread )
            {
                Name = name,
                IsBackground = true
            };
            ThreadManager.Add( t );
            // The apartment state must be set before Start, and WPF dispatchers need an STA
            // thread.
            t.SetApartmentState( System.Threading.ApartmentState.STA );
            t.Start();
            // Wait until the dispatcher to be created
            mANewDispatcherReady.WaitOne();
        }
		
		private void StartSTAThread(object dummy)
		{
			ThreadManager.Add((string)null);
			// This is installed before Run so that async continuations started on this thread
			// resume on this dispatcher.
			System.Threading.SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(System.Windows.Threading.Dispatcher.CurrentDispatcher));
			mDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            mDispatcher.UnhandledException += LocalDispatcher_OnUnhandledException;
			
            // Run blocks until the dispatcher shuts down, so the signal must come before it or the
            // constructor would wait forever.
            mANewDispatcherReady.Set();
			Dispatcher.Run();   // This will cause the dispatcher to enter the dispatcher thread control-loop.
		}

		private void LocalDispatcher_OnUnhandledException( object sender, DispatcherUnhandledExceptionEventArgs e )
		{
			try
			{
				mTraceSource.TraceEvent( System.Diagnostics.TraceEventType.Critical, 0, "Unhandled \"{0}\" exception: {1}", mName, e.Exception );
			}
			catch ( Exception ex )
			{
				mTraceSource.TraceEvent( System.Diagnostics.TraceEventType.Critical, 0, "LocalDispatcher_OnUnhandledException failed with: {0}", ex );
				if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}

			// When exceptions terminate the process, the exception is left unhandled and
			// propagates.
			e.Handled = !ProcessUtil.UnhandledExceptionsTerminateProcess;
		}

		private Dispatcher mDispatcher;
		private string mName = "";

		// Use to wait until new dispatcher is ready.
		private readonly System.Threading.AutoResetEvent mANewDispatcherReady = new System.Threading.AutoResetEvent( false );

	    private static SeverityTraceSource mTraceSource = new SeverityTraceSource( nameof( LocalDispatcherCreator ) );
    }
}
