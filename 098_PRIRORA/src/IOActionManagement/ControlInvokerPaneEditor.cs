/*
 * Provides one shared editor instance for EventInputAction, created on first access.
 */
using System;

namespace IOActionManagement
{


    internal sealed class ControlInvokerPaneEditor :
        AddinLoaderPaneEditor<
            PRIRORA.TalbeVik.InputActionLib.EventInputAction>
    {
        ControlInvokerPaneEditor() { }

        /// <summary>
        /// Lazy's default mode runs the factory once, even when several threads race on first
        /// access.
        /// </summary>
        static readonly Lazy<ControlInvokerPaneEditor> parentNames =
            new Lazy<ControlInvokerPaneEditor>(
                () =>
                    new ControlInvokerPaneEditor());

        public static ControlInvokerPaneEditor UpdateProcess =>
            parentNames.Value;
    }

}
