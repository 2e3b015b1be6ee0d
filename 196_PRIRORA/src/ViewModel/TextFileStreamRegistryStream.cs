/*
 * Declares a delegate that returns a DeviceBulkIOPortViewModel for a short port number.
 */
#region Using Directives

using PRIRORA.ViewModel.IO;

#endregion // Using Directives

namespace ViewModel
{
    internal delegate
        DeviceBulkIOPortViewModel DeviceBulkIOPortProvider(short portNumber);
}
