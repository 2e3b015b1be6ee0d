/*
 * Top-level event manager console level with list, new and "Refresh" commands. Refresh removes the
 * child levels it added last time, which are tracked in m_eventLevels, then adds one level per
 * event the shared EventManager currently reports.
 */
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.EventManagement;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    class EventManagerCommands : CmdLevel
    {
        public const string COMMAND = "Refresh";

        private List<CmdLevel> m_eventLevels = new List<CmdLevel>();

        internal EventManagerCommands(string id, string desc) : base(id, desc)
        {
            AddCmd(new ListEventsCommand().FormatPciture());

            AddCmd(new NewEventCommand().ResolveTreeNode());
            AddCmd(new Cmd(COMMAND, "Refresh commands at this level", RefreshEventLevels));
        }

        private void RefreshEventLevels()
        {
            m_eventLevels.ForEach(RemoveEventLevel);
            m_eventLevels.Clear();
            foreach (var eventRoutingId in Singleton<EventManager>.Instance.EventIds)
            {
                var destRoutingId = Singleton<EventManager>.Instance.FindIndexByUniqueId(eventRoutingId);
                if (destRoutingId != null)
                {
                    // An event whose index lookup returns null gets no level. Otherwise the level
                    // is named from the index and its commands act on the unique id; for example,
                    // uid 7 found at index 2 gives level "E2" acting on uid 7.
                    var param = new EventCommands(destRoutingId.Value, eventRoutingId);
                    this.AddCmd(param);
                    m_eventLevels.Add(param);
                }
            }
        }

        private void RemoveEventLevel(CmdLevel param)
        {
            this.RemoveCmd(param);
        }
    }
}
