/*
 * Runs callbacks one at a time on the worker of a PcDataQueue. Post enqueues a work item and
 * returns at once. Send enqueues one and blocks until the item's event is set, unless it is called
 * on the thread that last handled an item, where it runs the callback inline. The static
 * initialisation timestamp is shared by every instance and is reset by each constructor and by
 * each item run while the application is initialising. Once the application is no longer
 * initialising and 80000 ms have passed since that timestamp, items trace warnings for long queue
 * waits and long run times.
 */
using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.UtilsLib;
// ReSharper disable ConvertIfStatementToReturnStatement
namespace PRIRORA.AssignerInterface
{
	/// <summary>
	/// Allowed 100ms time processing current item once initialisation is over.
	/// </summary>
	public sealed class AssignerSyncronisationContext : SynchronizationContext, IDisposable
	{
		/// <summary>
		/// One trace source shared by all instances and handed to each queue for its own tracing.
		/// </summary>
		static readonly Severity.SeverityTraceSource Class = new Severity.SeverityTraceSource( "AssignerSyncContext" );

		/// <summary>
		/// Grace period in milliseconds, 80 s, after the last initialisation timestamp before
		/// timing warnings begin.
		/// </summary>
		const int AllowableTimeMs = 80000;

		bool disposed;

        readonly PcDataQueue<WorkItem> _handleQ;

		readonly string _handlerName;
		readonly string _keyHandler;
		readonly string _retrieveId;
		/// <summary>
		/// Holds the default 0 until HandleItem first runs, then the id of the thread that handled
		/// the latest item, which Send compares against.
		/// </summary>
		int _workerThreadId;
        /// <summary>
        /// Static, so every instance reads and resets the same grace-period start.
        /// </summary>
        static long _initialisationTimestamp;


		public AssignerSyncronisationContext( string name )
		{
            // Creating any new context restarts the grace period for all existing contexts.
            _initialisationTimestamp = Stopwatch.GetTimestamp( );

			_handlerName = name;
			_keyHandler = string.Format( "POST for {0}", _handlerName );
			_retrieveId = string.Format( "SEND for {0}", _handlerName );
            _handleQ = new PcDataQueue<WorkItem>( name, Class, HandleItem, ThreadPriority.AboveNormal );
		}

		void HandleItem(  WorkItem itemFromQueue )
		{

			try
			{
                // Recorded before each item runs, so Send can detect a call made from inside a
                // callback.
                _workerThreadId = Thread.CurrentThread.ManagedThreadId;
                itemFromQueue.Execute( );
			}
			catch ( Exception e )
			{
                Class.TraceEvent( TraceEventType.Error, 0, "Error handling item in {0} SyncronizationContext was {1}", _handlerName, e );
				// When this is false, the error is only traced and the queue goes on to the next
				// item. A blocked Send caller is still released by Execute's finally.
				if ( ProcessUtil.UnhandledExceptionsTerminateProcess )
				{
					throw;
				}
			}
		}


		/// <summary>
		/// Blocks the caller until the callback has run on the queue thread; when called from that
		/// same thread the callback runs directly.
		/// </summary>
		public override void Send( SendOrPostCallback d, object state )
		{
			try
			{
				ThreadManager.AddAndSetDebugName( _retrieveId );
                // Enqueueing and waiting from the queue's own thread would block forever, because
                // that thread could never reach the item, so the callback runs inline.
                if ( Thread.CurrentThread.ManagedThreadId == _workerThreadId )
                {
                    d( state );
                    return;
                }
                WorkItem tempVar = new WorkItem( d, state, ItemType.Synchronous );
                _handleQ.Enqueue( tempVar );
                // Returns only after Execute sets the event, whether the callback returned or
                // threw.
                tempVar.WaitForCompletion( );
			}
			finally
			{
				ThreadManager.ClearDebugName( );
			}
		}



		public override void Post( SendOrPostCallback d, object state )
		{
			try
			{
				ThreadManager.AddAndSetDebugName( _keyHandler );
                WorkItem tempVar = new WorkItem( d, state, ItemType.Asynchronous );
                _handleQ.Enqueue( tempVar );
			}
			finally
			{
				ThreadManager.ClearDebugName( );
			}
		}

		public void Dispose( )
		{
			// Repeated calls dispose the queue only once.
			if ( !disposed )
			{
				_handleQ.Dispose( );
			}
			disposed = true;
		}

		sealed class WorkItem : System.IDisposable
		{
			bool _disposed;
			readonly object _state;
			readonly ItemType _type;
			readonly SendOrPostCallback _callback;
			readonly ManualResetEvent _synchronousEv;
			/// <summary>
			/// Stopwatch ticks at creation, used to measure how long the item waited in the queue.
			/// </summary>
			readonly long _enqueuedOn;

			public WorkItem( SendOrPostCallback callback, object state, ItemType type )
			{
				_callback = callback;
				_state = state;
				_type = type;
				if ( _type == ItemType.Synchronous )
				{
					_synchronousEv = new ManualResetEvent( false );
				}
				_enqueuedOn = Stopwatch.GetTimestamp();
            }

			public void Execute( )
			{
                // True only after initialisation is over and the grace period has elapsed.
                bool cautionResult = false;
                if( LifetimeManagement.ApplicationIsInitialising )
                {
                    // Each item run during initialisation pushes the grace period forward.
                    // Warnings therefore start 80000 ms after the last such item.
                    _initialisationTimestamp = Stopwatch.GetTimestamp();
                }
                else if( StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - _initialisationTimestamp ) > AllowableTimeMs)
                {
                    cautionResult = true;
                }

                if ( cautionResult )
				{
                    // A wait of 150 ms takes this branch, 60 ms takes the next one, and 30 ms
                    // traces nothing. Both branches trace the same message.
                    if ( StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - _enqueuedOn ) > 100 )
					{
                        Class.TraceEvent( TraceEventType.Warning, 0, "{0} executes after {1}ms", Thread.CurrentThread.Name, StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - _enqueuedOn ) );
					}
                    else if ( StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - _enqueuedOn ) > 40 )
					{
                        Class.TraceEvent( TraceEventType.Warning, 0, "{0} executes after {1}ms", Thread.CurrentThread.Name, StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - _enqueuedOn ) );
					}
				}

				// ReSharper disable once TooWideLocalVariableScope
                long timestampBeforeWork = Stopwatch.GetTimestamp();

				// The event is set whether the callback returns or throws, so a waiting Send
				// caller is released.
				if ( _type == ItemType.Synchronous )
				{
					try
					{
						_callback( _state );
					}
					finally
					{
						_synchronousEv.Set( );
					}
				}
				else
				{
					_callback( _state );
				}
                long timestampAfterWork = Stopwatch.GetTimestamp();

                // A callback taking 25 ms during the caution period is traced. If the callback
                // throws, this check is never reached.
                if ( cautionResult && StopwatchHelperFunctions.TimestampTicksToMilliseconds( timestampAfterWork - timestampBeforeWork ) > 20 )
                {
                    Class.TraceEvent( TraceEventType.Warning, 0, "{0} took {1}ms to execute work.", Thread.CurrentThread.Name, StopwatchHelperFunctions.TimestampTicksToMilliseconds( timestampAfterWork - timestampBeforeWork ) );
                }
            }

			public void WaitForCompletion( )
			{
                // Only valid on Synchronous items, since only they create the event.
                _synchronousEv.WaitOne();
            }

			void Dispose(bool disposing )
			{
				if( !_disposed )
				{
					if( disposing )
					{
						// Null-conditional because Asynchronous items never create the event.
						_synchronousEv?.Dispose( );
					}
				}

				_disposed = true;
			}

			#region Implementation of IDisposable
			public void Dispose( )
			{
				Dispose( true );
			}
			#endregion
		}
		/// <summary>
		/// Decides whether Execute signals an event for a waiting Send caller.
		/// </summary>
		enum ItemType
		{
			Asynchronous,
			Synchronous,
		}
	}
}
