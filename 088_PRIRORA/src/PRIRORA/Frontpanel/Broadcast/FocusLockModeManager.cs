/*
 * Keeps the focus lock mode, a single linked/unlinked flag, as a project item so it is saved and
 * loaded with the project, and shows it on the LED of a FocusLockModeAssignerFunction. The manager
 * builds that function and passes itself in, so a push on the switch calls ToggleMode, which
 * inverts the flag through the project item's SetMode. SetMode stores the flag, marks the item
 * unsaved and sends the LED state. Load routes a stored memento through the same SetMode. If no
 * project client exists at construction, neither the function nor the project item is created.
 */
namespace PRIRORA.Frontpanel.Broadcast
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using AssignerLib;
    using FrontPanel.Shared.Functions;
    using FrontPanel.Shared.Query;
    using GraphicsAssignerLib.GroupAssigners;
    using GraphicsAssignerLib.SelectSwitchManager;
    using NetworkTypes;
    using Options;
    using ProjectLib;
    using Severity;
    using static RalneRen.Platform.SettingsViewer.AppNetworkModeSettingsViewer;
    using Utils;
    using Frontpanel.Broadcast;
    using FrontPanel.AssignerFunctions;

    /// <summary>
    /// Manager for the focus lock mode assigner function and its project data.
    /// </summary>
    public class FocusLockModeManager
    {
        /// <summary>
        /// Storage for our project item data.
        /// </summary>
        private readonly FocusLockModeProjectItem projectItem;

        /// <summary>
        /// Registration happens only when a project client exists. The item is added with
        /// data-contract serialization, and LZ4 data-contract serialization is added with
        /// FocusLockModeMemento as the listed type.
        /// </summary>
        public FocusLockModeManager()
        {
            if (Project.Instance.Client != null)
            {
                this.projectItem = new FocusLockModeProjectItem(new FocusLockModeAssignerFunction(this));
                Project.Instance.Client.AddProjectItem(this.projectItem, MementoSerializationScheme.DataContractSerialization, false);
                Project.Instance.Client.AddDataContractLz4Serialization(
                    this.projectItem,
                    new List<Type> { typeof(FocusLockModeMemento) });
            }
            else
            {
                // Without a client, only an error is traced and projectItem is left unassigned.
                traceSource.TraceEvent(TraceEventType.Error, 0, "No valid Project Client to register with!");
            }
        }

        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("FocusLockModeManager", SourceLevels.Information);

        /// <summary>
        /// Toggles the mode to the next valid mode.
        /// </summary>
        public void ToggleMode()
        {
            // The logged target is the opposite of the current flag, which matches the value
            // passed to SetMode below. For example, a linked state of true logs "off." and sets
            // false.
            traceSource.TraceEvent(TraceEventType.Information, 0, "User requested toggling " +
                                                                  $"focus lock mode to {(projectItem.IsControlTileLinked ? "off." : "on.")}");
            this.projectItem.SetMode(!this.projectItem.IsControlTileLinked);
        }

        /// <summary>
        /// Project Item class for storing the focus lock mode.
        /// </summary>
        private class FocusLockModeProjectItem : IProjectItem
        {
            #region Data Versions
            /// <summary>
            /// The focus lock mode data major version.
            /// </summary>
            private const int DataMajorVersion = 1;

            /// <summary>
            /// The focus lock mode data minor version.
            /// </summary>
            private const int DataMinorVersion = 1;
            #endregion

            #region IProjectItem data
            /// <summary>
            /// The flag for unsaved data.
            /// </summary>
            private bool unsavedData;
            #endregion

            /// <summary>
            /// Current link state. It starts false until SetMode or Load changes it.
            /// </summary>
            private bool isControlTileLinked;
            private readonly FocusLockModeAssignerFunction assignerFunction;
            public FocusLockModeProjectItem(FocusLockModeAssignerFunction function)
            {
                assignerFunction = function;
            }
            public bool IsControlTileLinked
            {
                get
                {
                    return isControlTileLinked;
                }
            }
            /// <summary>
            /// Sets the mode to that given.
            /// </summary>
            /// <param name="mode">The mode to set.</param>
            public void SetMode(bool mode)
            {
                // Every call, even with an unchanged value, marks the item unsaved and resends the
                // LED. For example, Load restoring true sets unsavedData and lights the LED.
                this.isControlTileLinked = mode;
                this.unsavedData = true;
                this.assignerFunction.SendToDisplays(this.isControlTileLinked
                    ? LedValueEventArgs.On
                    : LedValueEventArgs.Off);
            }

            string IProjectItem.Name()
            {
                return "FocusLockMode";
            }

            string IProjectItem.FileName()
            {
                // The file name reuses the item name, so both are "FocusLockMode".
                return ((IProjectItem)this).Name();
            }

            int IProjectItem.DataMajorVersion()
            {
                return DataMajorVersion;
            }

            int IProjectItem.DataMinorVersion()
            {
                return DataMinorVersion;
            }

            bool IProjectItem.UnsavedData()
            {
                return this.unsavedData;
            }

            void IProjectItem.ClearUnsavedDataFlag()
            {
                this.unsavedData = false;
            }

            void IProjectItem.Save(out ProjectItemMemento itemMemento)
            {
                // The memento holds only the link flag. Name, file name, versions and the current
                // unsaved flag travel in the ProjectItemMemento wrapper.
                FocusLockModeMemento memento = new FocusLockModeMemento
                {
                    IsControlTileLinked = this.isControlTileLinked
                };

                itemMemento = new ProjectItemMemento(memento, ((IProjectItem)this).Name(), ((IProjectItem)this).FileName(),
                                                    ((IProjectItem)this).DataMajorVersion(), ((IProjectItem)this).DataMinorVersion(),
                                                    ((IProjectItem)this).UnsavedData());
            }

            void IProjectItem.Load(ProjectItemMemento itemMemento)
            {
                // A null wrapper means there is no stored data: a warning is traced and the
                // current mode is kept.
                if (itemMemento == null)
                {
                    FocusLockModeManager.traceSource.TraceEvent(TraceEventType.Warning, 0, "No project data for project item {0}", ((IProjectItem)this).Name());
                    return;
                }

                // An empty payload, or a payload of another type, throws instead of falling back
                // to a default mode.
                if (itemMemento.Memento == null)
                {
                    throw new NullReferenceException("Memento is null.");
                }

                //// ReSharper disable once PossibleNullReferenceException
                var memento = itemMemento.Memento as FocusLockModeMemento;
                if (memento == null)
                {
                    throw new InvalidCastException($"Memento is of type {itemMemento.Memento.GetType()}, but expected {typeof(FocusLockModeMemento)}.");
                }

                // Applying the value through SetMode updates the LED as well as the flag.
                this.SetMode(memento.IsControlTileLinked);
            }

            void IProjectItem.WaitForLoadCompletion()
            {
                //// Nothing to do here
            }

            /// <summary>
            /// Clearing leaves the current mode unchanged.
            /// </summary>
            void IProjectItem.Clear()
            {
                //// Nothing to do here
            }

            void IProjectItem.SafeShutdown()
            {
                //// Nothing to do here
            }

            void IProjectItem.WaitForSafeShutdownCompletion()
            {
                //// Nothing to do here
            }

            /// <summary>
            /// Any version up to the major version is accepted, so 0 or 1 pass and 2 fails. The
            /// minor version is not compared.
            /// </summary>
            bool IProjectItem.CheckValidDataVersion(int version)
            {
                return version <= ((IProjectItem)this).DataMajorVersion();
            }
        }
    }
}
