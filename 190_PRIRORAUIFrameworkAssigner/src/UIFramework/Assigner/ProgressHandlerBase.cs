using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
    /// <summary>
    ///     Define a base type for progress handlers that do not support progress handling.
    /// </summary>
    internal abstract class ProgressHandlerBase : IHandlesProgress
    {
        /// <summary>
        ///     Initialize an inherited instance.
        /// </summary>
        protected ProgressHandlerBase()
        {
        }

        /// <summary>
        ///     Handle update progress events.
        /// </summary>
        /// <param name="progressArgs">
        ///     A <see cref="ProgressPopupValueEventArgs"/> that contains the update progress event data.
        /// </param>
        public void HandleProgress(ProgressPopupValueEventArgs progressArgs)
        {
            throw new NotSupportedException();
        }
    }
}
