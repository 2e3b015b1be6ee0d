/*
 * Declares one read-only flag, AutoNullToCancelMasterChanges, for implementers acting as slaves.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  public interface ICanRequestAutoNullAsSlave
  {
    bool AutoNullToCancelMasterChanges { get; }
  }
}
