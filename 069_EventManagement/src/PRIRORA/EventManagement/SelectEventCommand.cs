/*
 * Makes the Event with id m_eventRoutingId the selected Event in the EventManager singleton, using
 * the base command flow.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using EventManagement;

namespace PRIRORA.EventManagement
{
    internal class SelectEventCommand : EventCommandBase
    {
        private const string NodeIndex = "SELecteevent";
        private const string NodeText = "Select Event in the EventManager.";

        internal SelectEventCommand(CmdLevel level, int currentId)
            : base(level, currentId, NodeIndex, NodeText)
        {
        }

        /// <summary>
        /// Selection is done inside SelectEvent. This method only passes the id and prints a
        /// confirmation.
        /// </summary>
        protected override void SaveConfig(UserArgumentValues args)
        {
            Singleton<EventManager>.Instance.SelectEvent(m_eventRoutingId);

            Console.WriteLine($"Event {m_eventRoutingId} selected.");
        }
    }
}
