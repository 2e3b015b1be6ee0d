/*
 * Internal delegate type for a factory that builds a DeviceBulkIOPortViewModel from an Int16 port
 * number.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.IO;
using PRIRORA.ViewModel.Metering;

namespace ViewModel
{
    delegate DeviceBulkIOPortViewModel BulkIOPortFactory(Int16 portNumber);
}
