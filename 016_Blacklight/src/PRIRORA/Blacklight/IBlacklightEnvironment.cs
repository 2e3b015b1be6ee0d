/*
 * Exposes the Blacklight environment's current sample rate status as a read-only property.
 */
using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;

namespace PRIRORA.Blacklight
{
    public interface IBlacklightEnvironment
    {
        IODevice.SampleRateStatus SampleRateStatus { get; }
    }
}
