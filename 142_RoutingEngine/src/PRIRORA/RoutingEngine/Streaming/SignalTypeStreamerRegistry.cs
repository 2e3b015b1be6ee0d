/*
 * Keeps the signal streamers imported through MEF, plus optional pairings of those streamers with
 * terminals and hosts, and picks a streamer for a given signal. A streamer must be registered
 * before it can be paired. Lookups search the paired set first. Pairings are dropped when the
 * domain or connection managers announce that a host or connection is being deregistered. One lock
 * object guards all three collections, and the public properties return copies taken under it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.UtilsLib;
using Terminal = PRIRORA.IONet.Connections.Terminal;

namespace PRIRORA.RoutingEngine.Streaming
{
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class SignalTypeStreamerRegistry
  {
      private readonly object                                          sets         = new();
      private readonly HashSet<IStreamsSignalTypes>                    streamers    = new();
      /// <summary>
      /// Only registered streamers can appear here, because the association methods reject
      /// unregistered ones.
      /// </summary>
      private readonly Dictionary<Terminal, HashSet<IStreamsSignalTypes>> terminalAssociations = new();
      /// <summary>
      /// Only streamers whose SupportsInternalStreams is true are added to these host sets.
      /// </summary>
      private readonly Dictionary<HostID, HashSet<IStreamsSignalTypes>> hostAssociations = new();

      
      [ImportingConstructor]
      private SignalTypeStreamerRegistry([ImportMany] IEnumerable<IStreamsSignalTypes> sets)
      {
         // Subscribing here lets stale pairings be removed when a host or connection goes away.
         CoreComponentsImporter.DomainsManager.DomainToBeDeregistered += ReleaseDomain;
         CoreComponentsImporter.ConnectionsManager.ConnectionToBeDeregistered += ReleaseConnection;

         foreach (IStreamsSignalTypes set in sets)
         {
            RegisterSignalStreamer(set);
         }

         // Set last, after the imported streamers are registered; until MEF composes this shared
         // part, it reads null.
         Instance = this;
      }


      public static SignalTypeStreamerRegistry Instance { get; private set; }

      
      public HashSet<IStreamsSignalTypes> SignalStreamers
      {
         get
         {
            lock (sets)
               return new HashSet<IStreamsSignalTypes>(streamers);
         }
      }


      public Dictionary<HostID, HashSet<IStreamsSignalTypes>> InternalSignalStreamersByHostId
      {
         get
         {
            // The copy is shallow: the HashSet values are the registry's own sets, so only the
            // key-to-set mapping is a snapshot.
            lock (sets)
               return new Dictionary<HostID, HashSet<IStreamsSignalTypes>>(hostAssociations);
         }
      }


      public Dictionary<Terminal, HashSet<IStreamsSignalTypes>> SignalStreamersByTerminal
      {
         get
         {
            lock (sets)
               return new Dictionary<Terminal, HashSet<IStreamsSignalTypes>>(terminalAssociations);
         }
      }


      public void RegisterSignalStreamer(IStreamsSignalTypes streamer)
      {
         PriroraAssert.Assert(streamer != null, "streamer != null");

         lock (sets)
         {
            // Registering a streamer twice leaves one entry, since HashSet ignores duplicates.
            streamers.Add(streamer);
         }
      }


      public void AssociateStreamerWithTerminal(Terminal terminal, IStreamsSignalTypes signalStreamer)
      {
         PriroraAssert.Assert(signalStreamer != null, "signalStreamer != null");

         lock (sets)
         {
            if (! streamers.Contains(signalStreamer))
               throw new ArgumentException($"Signal streamer {signalStreamer} has not been registered.", nameof(signalStreamer));

            // The set for a terminal is created on first association. Pairing the same streamer
            // with the same terminal a second time throws rather than being ignored.
            if (!terminalAssociations.TryGetValue(terminal, out HashSet<IStreamsSignalTypes> set))
               terminalAssociations[terminal] = set = new HashSet<IStreamsSignalTypes>();
            else if (set.Contains(signalStreamer))
               throw new ArgumentException(
                  $"Signal streamer {signalStreamer} has already been associated with provided terminal {terminal}", nameof(signalStreamer));

            set.Add(signalStreamer);
         }
      }


      public bool ClearAssociationsWithTerminal(Terminal terminal)
      {
         lock (sets)
         {
            // Returns false when the terminal had no pairings; the connection handler ignores this
            // value.
            if (! terminalAssociations.ContainsKey(terminal))
               return false;

            terminalAssociations.Remove(terminal);
         }

         return true;
      }


      public void AssociateStreamerWithHost(HostID hostId, IStreamsSignalTypes signalStreamer)
      {
         // Checked before taking the lock, since it only reads the streamer. A streamer that
         // cannot stream internally is rejected even if it is registered.
         if (! signalStreamer.SupportsInternalStreams)
            throw new ArgumentException("Signal streamer must be capable of internal streaming.", nameof(signalStreamer));

         lock (sets)
         {
            if (! streamers.Contains(signalStreamer))
               throw new ArgumentException("Signal streamer has not been registered.", nameof(signalStreamer));

            if (!hostAssociations.TryGetValue(hostId, out HashSet<IStreamsSignalTypes> set))
               hostAssociations[hostId] = set = new HashSet<IStreamsSignalTypes>();
            else if (set.Contains(signalStreamer))
               throw new ArgumentException("Signal streamer has already been associated with provided terminal.", nameof(signalStreamer));

            set.Add(signalStreamer);
         }
      }


      public void ClearAssociationsWithHost(HostID hostId)
      {
         lock (sets)
         {
            hostAssociations.Remove(hostId);

            // ToArray collects the matching keys first, because removing from a Dictionary while
            // enumerating its Keys would throw. Every terminal on this host loses its pairings
            // too.
            foreach (var terminal in terminalAssociations.Keys.Where(t => t.HostID.Equals(hostId)).ToArray()) terminalAssociations.Remove(terminal);
         }
      }


      public IStreamsSignalTypes GetInternalSignalStreamer(InternalStream stream, out bool isExplicit)
      {
         PriroraAssert.Assert(stream != null, "stream != null");

         HostID  hostID     = stream.NodeID;
         Signals signalType = stream.Signal;
         PriroraAssert.Assert(signalType != Signals.None, "signalType != Signals.None");

         lock (sets)
         {
            // If the host has a paired streamer that can carry the signal, that streamer is
            // returned with isExplicit true. Otherwise, including when no paired streamer fits,
            // the search falls back to all registered streamers with isExplicit false, and the
            // result may be null.
            if (hostAssociations.TryGetValue(hostID, out HashSet<IStreamsSignalTypes> set))
            {
               IStreamsSignalTypes signalStreamer = set.FirstCapableOfStreamingSignalType(signalType);
               if (signalStreamer != null)
               {
                  isExplicit = true;
                  return signalStreamer;
               }
            }

            isExplicit = false;
            return streamers.FirstCapableOfStreamingSignalType(signalType);
         }
      }


      public IStreamsSignalTypes GetExternalSignalStreamer(Signals signalType, Terminal terminal)
      {
         lock (sets)
         {
            // Unlike the internal lookup, a terminal with pairings is searched only within its own
            // set, with no fallback to the full registry.
            if (!terminalAssociations.TryGetValue(terminal, out HashSet<IStreamsSignalTypes> set))
               set = streamers;

            return set.FirstCapableOfStreamingSignalType(signalType);
         }
      }


      private void ReleaseDomain(object sender, RegistrationEventArgs<Address> e)
      {
         Address a = e.Item;

         // Only addresses that name a host clear anything.
         if (a.IsHostID)
            ClearAssociationsWithHost(a.HostID);
      }


      private void ReleaseConnection(object sender, RegistrationEventArgs<ConnectionID> e)
      {
         ConnectionID cid = e.Item;

         // Both ends are cleared, since pairings are keyed by terminal and either end may have its
         // own.
         ClearAssociationsWithTerminal(cid.FromTerminal);
         ClearAssociationsWithTerminal(cid.ToTerminal);
      }
   }
}
