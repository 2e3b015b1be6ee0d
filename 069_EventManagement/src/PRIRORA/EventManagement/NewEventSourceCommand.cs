/*
 * Adds an Event Source to the Event with id m_eventRoutingId through the base command flow, using
 * the EventManager singleton.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using EventManagement;

namespace PRIRORA.EventManagement
{
    internal class NewEventSourceCommand : EventCommandBase
    {
        private const string NodeIndex = "NEWeventSource";
        private const string NodeText = "Create New Source for the Event.";


        internal NewEventSourceCommand(CmdLevel level, int currentId)
            : base(level, currentId, NodeIndex, NodeText)
        {
        }

        /// <summary>
        /// The id printed is the UniqueId of the source object CreateEventSourceInEvent returns.
        /// </summary>
        protected override void SaveConfig(UserArgumentValues argCollection)
        {
            var eventSource = Singleton<EventManager>.Instance.CreateEventSourceInEvent(m_eventRoutingId);
            Console.WriteLine($"Event Source {eventSource.UniqueId} created.");
        }
    }
}
