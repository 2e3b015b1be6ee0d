/*
 * Handles domain registration, unregistration, layer and group changes, which
 * ResourceListPaneEditor wraps as DatabaseLoaderPaneEditor items tagged with a
 * ToolbarOptionsPaneEditor kind. ConnectDevice looks only at unregistration items (currentWindow).
 * If the session's QuoteOutline accepts an unregistered item, the session gets GenerateConfig and
 * the method returns false. Otherwise the session gets AllocateToolbox and the method returns
 * true, which makes ResourceListPaneEditor skip later runs in the same batch whose operation has
 * ListDomain set.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.IONet;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// A <see cref="SolutionOptionsPaneEditor"/> that processes domain registration changes.
    /// </summary>
    internal sealed class IconLoaderPaneEditor : SolutionOptionsPaneEditor
    {
        [Flags]
        public enum ToolbarOptionsPaneEditor
        {
            valuesDisposed = 0,
            currentPath = 0x1,
            currentWindow = 0x2,
            parentNames = 0x4,
            versionSet = 0x8
        }

        public IconLoaderPaneEditor()
        {
        }

        public override bool ListDomain
        {
            get { return true; }
        }

        public override bool SplitFunction(Type type)
        {
            return type == typeof(DatabaseLoaderPaneEditor);
        }

        public override bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session)
        {
            foreach (var modification in modifications)
            {
                var domainModification = modification as DatabaseLoaderPaneEditor;
                // The kind is compared with ==, so a value combining several flags never matches
                // currentWindow.
                if (domainModification != null && domainModification.RefreshEventType == ToolbarOptionsPaneEditor.currentWindow)
                {
                    var info = domainModification.ArgData as RegistrationEventArgs<Address>;
                    if (info == null)
                    {
                        PriroraAssert.Fail("Invalid args.");
                        // Leaving the loop on bad args still falls through to AllocateToolbox and
                        // returns true.
                        break;
                    }

                    if (session.QuoteOutline(info.Item))
                    {
                        session.GenerateConfig();
                        return false;
                    }
                }
            }

            // No changes so allocate the full set of objects for this client.
            session.AllocateToolbox();
            return true;
        }

        /// <summary>
        /// Pairs an event kind with its args; in ResourceListPaneEditor only the unregistration
        /// kind is given args, and the other kinds get null.
        /// </summary>
        public class DatabaseLoaderPaneEditor
        {
            private readonly ToolbarOptionsPaneEditor eventType;
            private readonly EventArgs args;   // Can be null.

            public DatabaseLoaderPaneEditor(ToolbarOptionsPaneEditor eventType, EventArgs args)
            {
                this.eventType = eventType;
                this.args = args;
            }

            public ToolbarOptionsPaneEditor RefreshEventType
            {
                get { return this.eventType; }
            }

            public EventArgs ArgData
            {
                get { return this.args; }
            }
        }
    }
}
