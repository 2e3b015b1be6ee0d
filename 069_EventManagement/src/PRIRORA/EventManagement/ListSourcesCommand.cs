/*
 * Lists the sources of one Event, using the listing logic of the base class with EventSource rows
 * and EventSourceType.
 */
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UtilsLib;
using EventManagement;

namespace PRIRORA.EventManagement
{
    internal class ListSourcesCommand : ListEventModulesCommandBase<EventSource, EventSourceType>
    {
        private const string NodeIndex = "ListSources";
        private const string NodeText = "List Event Sources in the Event.";

        public ListSourcesCommand(CmdLevel level, int currentTree) : base(NodeIndex, NodeText, level, currentTree)
        {
        }

        /// <summary>
        /// The ?. gives null, not a list, when no Event matches m_eventRoutingId. Otherwise the
        /// list comes from GetEventSourcesCopy.
        /// </summary>
        protected override List<EventSource> CollectionToUse => Singleton<EventManager>.Instance.FindEventByUniqueId(m_eventRoutingId)?.GetEventSourcesCopy();
    }
}
