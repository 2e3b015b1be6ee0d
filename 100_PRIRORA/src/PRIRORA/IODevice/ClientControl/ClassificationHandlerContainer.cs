/*
 * Singleton that routes classification changes per device index to registered handlers. Handlers
 * enter through RegisterClassificationsHandlers, which the handler base constructor calls, and are
 * keyed by each classification they handle. A monitor is attached with AttachMonitor; each change
 * with a real classification goes to the handler for that classification, and an accepting handler
 * is remembered against the index. A None classification instead asks the handler remembered for
 * that index to clear its device, so a device is only cleared by a handler that accepted it
 * earlier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.ClientControl
{
    public class ClassificationHandlerContainer
    {
        /// <summary>
        /// Maps an index to the handler that accepted it; also serves as the lock object for both
        /// the process and clear paths.
        /// </summary>
        private readonly Dictionary<int, ClassificationsHandler> handlersByIndex = new Dictionary<int, ClassificationsHandler>();
        private readonly Dictionary<Classification, ClassificationsHandler> handlersByClassification;

        public ClassificationHandlerContainer()
        {
            handlersByClassification = new Dictionary<Classification, ClassificationsHandler>();
        }

        /// <summary>
        /// Lazy defers creation until Instance is first read, and its default mode runs the factory
        /// only once across threads.
        /// </summary>
        private static readonly Lazy< ClassificationHandlerContainer > instance = new Lazy< ClassificationHandlerContainer >(() => new ClassificationHandlerContainer());

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ClassificationHandlerContainer");

        public static ClassificationHandlerContainer Instance => instance.Value;

        public void RegisterClassificationsHandlers(params ClassificationsHandler[] classificationsHandlers)
        {
            classificationsHandlers.ArrangeByHandledClassification().ForEach(AddHandler);
        }

        internal void AttachMonitor(IndexedDeviceClassificationsMonitor monitor)
        {
            monitor.ClassificationAtIndexChanged += OnClassificationAtIndexChanged;
        }

        private void OnClassificationAtIndexChanged(object sender, IndexedDeviceClassificationEventArgs e)
        {
            ProcessClassificationAtIndex(e.Classification, e.Index);
        }

        private void ProcessClassificationAtIndex(Classification classification, int index)
        {
            traceSource
                .TraceEvent( TraceEventType.Verbose , 0 , "ProcessClassificationAtIndex: {0} ( {1} )" , (object)index , (object)classification.Name );
            if (classification.Equals(Classification.None))
                ClearDeviceAtIndex(index);
            else
                ProcessDeviceAtIndex(classification, index);
        }

        private void ProcessDeviceAtIndex(Classification classification, int index)
        {
            traceSource.TraceEvent( TraceEventType.Verbose , 0 , "ProcessDeviceAtIndex: {0}" , (object)index );
            lock( handlersByIndex )
            {
                var handler = GetHandler(classification);
                if( handler == null )
                    return;
                // Only a true result records the handler, so a rejected index is never passed to
                // that handler's ClearDeviceAtIndex later.
                if( handler.HandleClassificationAtIndex( classification , index ) )
                    handlersByIndex[index] = handler;
            }
        }

        private void ClearDeviceAtIndex(int index)
        {
            traceSource.TraceEvent( TraceEventType.Verbose , 0 , "ClearDeviceAtIndex: {0}" , (object)index );
            lock( handlersByIndex )
            {
                // An index that was never seen, or that no handler accepted, is ignored.
                if( !handlersByIndex.TryGetValue( index , out ClassificationsHandler handler ) )
                    return;
                handler.ClearDeviceAtIndex(index);
            }
        }

        private ClassificationsHandler GetHandler(Classification classification)
        {
            if( !handlersByClassification.TryGetValue( classification , out ClassificationsHandler handler ) )
                return null;
            return handler;
        }

        private void AddHandler(KeyValuePair< Classification , ClassificationsHandler > entry)
        {
            // The first handler registered for a classification wins; later handlers for the same
            // classification are skipped without notice.
            if( !handlersByClassification.ContainsKey( entry.Key ) )
                handlersByClassification.Add(entry.Key, entry.Value);
        }
    }
}
