/*
 * Declares what a described service exposes: its implementation type and its contract type.
 */
using System;

namespace PRIRORA.RemotingFramework
{
    public interface IDescribesService
    {
        Type ServiceType { get; }
        Type ServiceContractType { get; }
    }
}
