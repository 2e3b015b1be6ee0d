/*
 * Records why a domain is locked down; LockdownRegistry ignores tokens whose
 * SuspendLockdownOnProjectLoadAndClear is true while a project load or clear is in progress.
 */
namespace PRIRORA.ConsoleRouting.Lockdown
{
 public abstract class RoutingLockdownToken
  {
   private readonly bool m_shouldSuspendLockdownOnProjectLoadAndClear;

   public bool SuspendLockdownOnProjectLoadAndClear => m_shouldSuspendLockdownOnProjectLoadAndClear;

   public abstract string DisplayName { get; }
   public RoutingLockdownToken(bool shouldSuspendLockdownOnProjectLoadAndClear = false)
    {
     m_shouldSuspendLockdownOnProjectLoadAndClear = shouldSuspendLockdownOnProjectLoadAndClear;
    }

   /// <summary>
   /// Registry log messages format tokens through ToString, so they show DisplayName.
   /// </summary>
   public override string ToString() => DisplayName;
  }
}
