/*
 * Lists an event's destinations by handing the tabulating base a copy of them. If no event with
 * the stored routing id is found, the collection is null and the base prints a refresh hint
 * instead of a table.
 */
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    class ListDestsCommand : ListEventModulesCommandBase<EventDestination, EventDestinationType>
    {
        private const string COMMAND = "ListDests";
        private const string DESCRIPTION = "List Event Destinations in the Event.";
        public ListDestsCommand(CmdLevel parentLevel, int eventRoutingId)
            :base(COMMAND, DESCRIPTION, parentLevel, eventRoutingId)
        {
        }

        protected override List<EventDestination> CollectionToUse
        {
            get { Event dest = Singleton<EventManager>.Instance.FindEventByUniqueId(m_eventRoutingId);
                return dest == null ? null : dest.GetEventDestinationsCopy();
            }
        }
    }
}
