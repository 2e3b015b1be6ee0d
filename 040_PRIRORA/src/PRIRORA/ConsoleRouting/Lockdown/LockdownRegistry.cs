using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleRouting.Lockdown
{
 // Registry keys are domain addresses; a domain is dropped from lock-down when it is deregistered.
 /// <summary>
 /// A thread-safe registry which maintains, per domain address, the set of tokens that hold that
 /// domain under routing lock-down.
 /// </summary>
 public class LockdownRegistry : Singleton<LockdownRegistry>
  {
   /// <summary>
   /// Domain lookups and the deregistration hook both go through the domains manager imported at
   /// construction.
   /// </summary>
   private readonly DomainsManager m_domainRegistry;
   /// <summary>
   /// NoRecursion means no method here may call another locking member while holding the lock, or
   /// it throws.
   /// </summary>
   private readonly ReaderWriterLockSlim m_entriesLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
   /// <summary>
   /// Invariant: an address key is present only while its token set is non-empty; the last removal
   /// deletes the key.
   /// </summary>
   private readonly Dictionary<Address, HashSet<RoutingLockdownToken>> m_entries = new Dictionary<Address, HashSet<RoutingLockdownToken>>();
   private static readonly SeverityTraceSource s_log = new SeverityTraceSource("ConsoleRouting.Lockdown.LockdownRegistry", SourceLevels.Information);

   public LockdownRegistry()
    {
     m_domainRegistry = CoreComponentsImporter.DomainsManager;
     // Subscribing here makes sure a deregistered domain never keeps a stale entry keyed by its
     // address.
     m_domainRegistry.DomainToBeDeregistered += OnDomainToBeDeregistered;
    }

   private IRoutingLockdownProjectStateMonitor m_projectStateMonitor;

   /// <summary>
   /// Set once; a second call trips the assert and replaces the existing monitor.
   /// </summary>
   public void RegisterProjectStateMonitor(IRoutingLockdownProjectStateMonitor monitor)
    {
     // The lockdown queries read this monitor, so it must be registered before any of them run.
     PriroraAssert.Assert(m_projectStateMonitor == null, "m_projectStateMonitor has already been set.");
     m_projectStateMonitor = monitor;
    }

   /// <summary>
   /// Copies the dictionary and each token set under the read lock; the caller gets its own
   /// instances.
   /// </summary>
   public Dictionary<Address, HashSet<RoutingLockdownToken>> AllTokensByAddress
    {
     get
      {
       using (m_entriesLock.Read())
        {
         return m_entries.ToDictionary(kvp => kvp.Key, kvp => new HashSet<RoutingLockdownToken>(kvp.Value));
        }
      }
    }

   /// <summary>
   /// True if this address or any registered address it equals or nests has at least one token that
   /// is not suspended.
   /// </summary>
   public bool AddressIsUnderLockdown(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked);
     using (m_entriesLock.Read())
      {
       // Read once under the lock so every token in this query is judged against the same project
       // state.
       bool isLoadOrClearInProgress = m_projectStateMonitor.IsLoadOrClearInProgress;
       return m_entries.Where(kvp=>kvp.Key.EqualsOrNests(address))
        .Select(kvp => kvp.Value)
        .Any(tokenSet=>tokenSet.Any(t => !IsSuspended(t, isLoadOrClearInProgress)));
      }
    }

   /// <summary>
   /// Get the combined lockdown status of the provided address and all addresses under it.  This will
   /// return the set of all active tokens of the provided address and its sub-addresses, or null if
   /// there are none.
   /// 
   /// This will only call get on the synchronized read of the lockdown data on the top-level provided 
   /// address;  the caller is responsible for handling any locking against this address between the 
   /// "is locked" check and subsequent parts of the overall operation.
   /// </summary>
   public HashSet<RoutingLockdownToken> GetActiveLockdownTokens(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked);

     using (m_entriesLock.Read())
      {
       bool isLoadOrClearInProgress = m_projectStateMonitor.IsLoadOrClearInProgress;
       // Tokens held on several matching addresses are counted once; a result with no active token
       // becomes null rather than an empty set.
       return m_entries.Where(kvp => kvp.Key.EqualsOrNests(address))
        .SelectMany(kvp => kvp.Value)
        .Distinct()
        .Where(t => !IsSuspended(t, isLoadOrClearInProgress))
        .ToArray() is var result
         && (result.Length > 0)
          ? new HashSet<RoutingLockdownToken>(result)
          : (HashSet<RoutingLockdownToken>)null;
      }
    }

   /// <summary>
   /// A token is suspended only while a load or clear is running and it opted in at construction.
   /// </summary>
   bool IsSuspended(RoutingLockdownToken t, bool isLoadOrClearInProgress)
    {
     return isLoadOrClearInProgress && t.SuspendLockdownOnProjectLoadAndClear;
    }

   /// <summary>
   /// Returns false only when this token already held the address; throws if the address names no
   /// registered domain.
   /// </summary>
   public bool RegisterTokenAgainstAddress(RoutingLockdownToken token, Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked);
     PriroraAssert.Assert(token != null);

     // The domain is checked before taking the write lock, so the lookup never runs under it.
     bool verifyThat = m_domainRegistry.GetDomain(address) == null;
     if (verifyThat) throw new System.ArgumentException("Address does not correspond to a valid domain", "address");
     using (m_entriesLock.Write())
      {
       var tokenSet = m_entries.TryGetValueOrDefault(address);
       if (tokenSet != null)
        {
         s_log.TraceEvent(TraceEventType.Verbose, 0, $"{m_domainRegistry.Lookup(address)} is already under lock-down, now additionally on account of {token}.");
         // HashSet.Add returns false for a duplicate token, which callers report as "already
         // locked-down".
         return tokenSet.Add(token);
        }
       s_log.TraceEvent(TraceEventType.Verbose, 0, $"{m_domainRegistry.Lookup(address)} is now under lock-down on account of {token}.");
       m_entries[address] = new HashSet<RoutingLockdownToken> { token };
       return true;
      }
    }

   /// <summary>
   /// Returns false when the address has no entry or the token was not among its holders.
   /// </summary>
   public bool DeregisterTokenFromAddress(RoutingLockdownToken token, Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked);
     PriroraAssert.Assert(token != null);

     using (m_entriesLock.Write())
      {
       var tokenSet = m_entries.TryGetValueOrDefault(address);

       // A null set and an absent token both end here, because the null-conditional result is then
       // not true.
       if (tokenSet?.Remove(token) != true) return false;
       if (tokenSet.Count == 0)
        {
         s_log.TraceEvent(TraceEventType.Verbose, 0, $"{m_domainRegistry.Lookup(address)} is no longer under lock-down (last token was {token}).");
         // Removing the empty set keeps the rule that every key has at least one token.
         m_entries.Remove(address);
        }
       else
        {
         s_log.TraceEvent(TraceEventType.Verbose, 0, $"{m_domainRegistry.Lookup(address)} is still under lock-down, but no longer on account of {token}.");
        }
       return true;
      }
    }

   // Remove all tokens.
   public void DropAllTokens([CallerMemberName] string caller = null)
    {
     using (m_entriesLock.Write())
      {
       // An empty registry writes no trace lines.
       if (m_entries.Count == 0) return;
       foreach (var kvp in m_entries)
        {
         s_log.TraceEvent(TraceEventType.Information, 0, $"Dropped {m_domainRegistry.Lookup(kvp.Key)} from routing lock-down ({caller}).");
         // Each set is cleared too, before the dictionary itself is
         // cleared.
         kvp.Value.Clear();
        }
       m_entries.Clear();
      }
    }

   /// <summary>
   /// Removes every token for the address in one step, whatever held it.
   /// </summary>
   private void DropAddress(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked);
     using (m_entriesLock.Write())
      if (m_entries.Remove(address))
       {
        s_log.TraceEvent(TraceEventType.Verbose, 0, $"Dropped {m_domainRegistry.Lookup(address)} from lock-down.");
        return;
       }
    }

   private void OnDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> e)
    {
     DropAddress(e.Item);
    }
  }
}
