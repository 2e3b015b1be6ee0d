/*
 * Holds one lazily created editor for EventOutputAction, and the private constructor leaves
 * UpdateProcess as the only way to get it.
 */
using PRIRORA.TalbeVik.OutputActionLib;
using System;

namespace IOActionManagement
{
    internal class EmulatorServicePaneEditor :
        ControlEditorPaneEditor<EventOutputAction>
    {
        EmulatorServicePaneEditor() { }

        static readonly Lazy<EmulatorServicePaneEditor> parentNames =
            new Lazy<EmulatorServicePaneEditor>(
                () =>
                    new EmulatorServicePaneEditor());

        /// <summary>
        /// Every read returns the same instance.
        /// </summary>
        public static EmulatorServicePaneEditor UpdateProcess =>
            parentNames.Value;
    }
}
