/*
 * A process-wide singleton that hands actions to a single PcActionQueue, created with a fixed
 * name, this class's trace source and normal thread priority.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;

    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Driver operations queue.
    /// </summary>
    public sealed class DriverOperationQueue
    {
        #region Construction

        private DriverOperationQueue()
        {
        }

        /// <summary>
        /// Lazy creates the single instance on the first Instance access; its default mode makes
        /// that creation thread-safe.
        /// </summary>
        private static readonly Lazy<DriverOperationQueue> instance =
            new Lazy<DriverOperationQueue>(() => new DriverOperationQueue());

        /// <summary>
        /// Uses the static trace field declared below. That field is already set at this point,
        /// because the instance is built only after the type's static initialisation has finished.
        /// </summary>
        private readonly PcActionQueue actionQueue =
            new PcActionQueue(
                "DraneNo.IODevice.Construction.DriverOperationQueue",
                trace,
                System.Threading.ThreadPriority.Normal);

        public static DriverOperationQueue Instance
        {
            get { return instance.Value; }
        }
        #endregion

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DraneNo.IODevice.Construction.DriverOperationQueue");

        /// <summary>
        /// Enqueues an action to be performed on the Driver dependency thread.
        /// </summary>
        /// <param name="action">The action to be performed.</param>
        public void EnqueueAction(Action action)
        {
            // A null action fails the assertion before anything is queued.
            PriroraAssert.Assert(action != null, $"{nameof(action)} is null");
            actionQueue.EnqueueTask(action);
        }
    }
}
