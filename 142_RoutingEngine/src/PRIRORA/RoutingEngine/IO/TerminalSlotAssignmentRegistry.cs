using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Connections;

namespace PRIRORA.RoutingEngine.IO
{
    /// <summary>
    /// A slot of a terminal: where one channel of a stream enters or leaves a host.
    /// </summary>
    public struct TerminalSlot : IEquatable<TerminalSlot>
    {
        public TerminalSlot(Terminal terminal, short slot)
        {
            Terminal = terminal;
            Slot = slot;
        }

        public Terminal Terminal { get; }

        public short Slot { get; }

        public bool Equals(TerminalSlot other) => Equals(Terminal, other.Terminal) && Slot == other.Slot;
        public override bool Equals(object obj) => obj is TerminalSlot other && Equals(other);
        public override int GetHashCode() => ((Terminal?.GetHashCode() ?? 0) * 397) ^ Slot;
        public override string ToString() => $"{Terminal}/{Slot}";
    }

    /// <summary>
    /// Which routable each slot of a terminal is assigned to.
    /// </summary>
    public abstract class TerminalSlotAssignmentRegistry<TRoutable> where TRoutable : class, IRoutable
    {
        private readonly Dictionary<TerminalSlot, TRoutable> assignments = new Dictionary<TerminalSlot, TRoutable>();

        /// <summary>
        /// Assigns the routables to the terminal's slots one after the other, from
        /// <paramref name="firstSlot"/> on; an earlier assignment of a slot is replaced.
        /// </summary>
        public void RegisterIncrementalAssignmentsAtTerminal(Terminal terminal, IEnumerable<TRoutable> routables, uint firstSlot)
        {
            var slot = firstSlot;
            lock (assignments)
            {
                foreach (var routable in routables)
                {
                    assignments[new TerminalSlot(terminal, checked((short)slot++))] = routable;
                }
            }

            OnItemsRegistered(terminal, routables);
        }

        /// <summary>
        /// Raised after slots of a terminal are assigned, with each routable at the address of the
        /// terminal's host (050's routes reinitialiser listens).
        /// </summary>
        public event EventHandler<PRIRORA.IONet.RegistrationEventArgs<AddressedRoutables<TRoutable>>> ItemsRegistered;

        private void OnItemsRegistered(Terminal terminal, IEnumerable<TRoutable> routables)
        {
            var hostAddress = new PRIRORA.IONet.Address(terminal.HostID);
            var registered = new AddressedRoutables<TRoutable>(routables.Select(routable => new AddressedRoutable<TRoutable>(routable, hostAddress)).ToArray());
            ItemsRegistered?.Invoke(this, new PRIRORA.IONet.RegistrationEventArgs<AddressedRoutables<TRoutable>>(registered));
        }

        /// <summary>The routable assigned to the slot, or null.</summary>
        public TRoutable GetAssignment(TerminalSlot terminalSlot)
        {
            lock (assignments) { return assignments.TryGetValue(terminalSlot, out var routable) ? routable : null; }
        }

        public KeyValuePair<TerminalSlot, TRoutable>[] GetAssignmentsAtTerminal(Terminal terminal)
        {
            lock (assignments) { return assignments.Where(assignment => Equals(assignment.Key.Terminal, terminal)).ToArray(); }
        }
    }
}
