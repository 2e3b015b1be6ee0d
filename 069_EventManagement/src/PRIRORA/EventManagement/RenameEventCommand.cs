/*
 * Renames the Event with id m_eventRoutingId to a name the user supplies. It runs through the base
 * command flow and the EventManager singleton.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using EventManagement;

namespace PRIRORA.EventManagement
{
    internal class RenameEventCommand : EventCommandBase
    {
        private const string NodeIndex = "RENameevent";
        private const string NodeText = "Rename Event in the EventManager.";
        private const string EventName = "Name";
        private const string NameInfo = "Name of new Event";

        /// <summary>
        /// Name is a MandatoryArgument, so the base command receives it and each run has a value to
        /// read.
        /// </summary>
        internal RenameEventCommand(CmdLevel level, int currentId) : base(level, currentId, NodeIndex,
            NodeText, new MandatoryArgument(EventName, NameInfo))
        {
        }

        protected override void SaveConfig(UserArgumentValues args)
        {
            // Reads the Name value as a string. The same value is passed to SetEventName and then
            // echoed in quotes.
            args.GetValueForArgument(EventName, out string value);

            Singleton<EventManager>.Instance.SetEventName(m_eventRoutingId, value);
            Console.WriteLine($"Event {m_eventRoutingId} renamed to \"{value}\".");
        }
    }
}
