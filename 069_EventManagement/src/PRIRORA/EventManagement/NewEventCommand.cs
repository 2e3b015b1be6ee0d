/*
 * Provides a "NEWevent" command that takes no arguments and asks the EventManager singleton to
 * create an Event.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    internal class NewEventCommand
    {
        private const string NodeIndex = "NEWevent";
        private const string NodeText = "Create New Event in the EventManager.";

        public NewEventCommand()
        {
        }

        internal CmdBase ResolveTreeNode()
        {
            return new Cmd(NodeIndex, NodeText, CreateEvent);
        }

        /// <summary>
        /// The number printed is whatever CreateEvent returns, and no other state is changed here.
        /// </summary>
        private static void CreateEvent(UserArgumentValues args)
        {
            var projectIndex = Singleton<EventManager>.Instance.CreateEvent();
            Console.WriteLine($"Event {projectIndex} created.");
        }
    }
}
