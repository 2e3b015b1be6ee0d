using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    using Project = PRIRORA.ProjectLib.Project;
    /// <summary>
    /// Singleton class to provide an assignable on the master screen saver for
    /// displaying the currently focused fader path.
    /// </summary>
    /// <remarks>
    /// Create an assigner function to use when setting up the master monitor screen saver
    /// and show the path of the focus fader.
    /// 
    /// This class inherits from Singleton to give it a flavour of an enhanced singleton.
    /// The constructor is declared public purely due to the constraints of the singleton
    /// template so don't assume that it can be used as a regular singleton.
    /// 
    /// The class holds an internal variable so that when the project is saved it can
    /// save the currently selected path, this can be reloaded again when the project
    /// is reloaded.
    /// 
    /// As it does not make sense for the display on the master to show a different value
    /// to the two displays, the best way to make sure the display is synchronised with
    /// the currently selected path is to listen for variable regularity layer changes.
    /// It is desirable for the display on the master to show the path of the currently
    /// focused fader in the active layer even if that is a slave layer.
    /// 
    /// It proved problematic to receive events from the FocusPath itself since that is
    /// the Path of the focused fader, which changes regularity when the fader precedence
    /// changes, and hence would require fancy lookups or duplication of its logic & configuration.
    /// 
    /// Instead we listen for layer changes (i.e. when an associate joins a stage) and look up
    /// the currently focused fader in that stage and display its path.
    /// </remarks>
    public class MasterFaderPath : Singleton<MasterFaderPath>
    {
        #region Member variables
        /// <summary>
        /// Private member variable to store a reference to the overview layer.
        /// </summary>
        private OverviewLayer overviewLayer;

        /// <summary>
        /// Private member variable to store a reference to the generic function.
        /// </summary>
        private MasterFaderPathFunction genericFunction;

        /// <summary>
        /// The blank path sent when the focused path is not visible.
        /// </summary>
        private static readonly RegularityRegularValueEventArgs BlankPath = new RegularityRegularValueEventArgs(AssignerRegularity.Unused, 0);
        #endregion

        /// <summary>
        /// Initialises the screen saver override.
        /// </summary>
        public void Initialise()
        {
            // The name is the reference under which the function is registered and saved; it must
            // stay in step with the project item name and file name returned by the inner class,
            // so a saved project still loads after a rename.
            this.genericFunction = new MasterFaderPathFunction("MasterFaderPath");

            // overviewLayer not valid prior to GL initialise, but
            // as default layer option 1 is true anyway, there is no
            // requirement to query state as long as we make our initial
            // request when configuration is loaded.
            this.overviewLayer = Singleton<LayerManager>.Instance.GetLayer("Overview") as OverviewLayer;

            // Listen for layer changes to update display.
            this.overviewLayer.OnLayerChanged += this.LayerChanged;
        }

        /// <summary>
        /// Private event handler for the layer changed event.
        /// </summary>
        /// <param name="id">Identifies assigner.</param>
        /// <param name="regular">Index of value.</param>
        private void LayerChanged(int id, int regular)
        {
            // The last value sent to the displays is the only record of the focused path here,
            // because the function keeps no separate copy of its input.
            var focus = this.genericFunction.LastDisplayedValue as RegularityRegularValueEventArgs;
            // A layer change can arrive before any path has been displayed, or while the overview
            // layer lookup has produced nothing; either way there is nothing to compare, so the
            // display is left as it is.
            if (focus == null || this.overviewLayer == null)
            {
                // Returning here leaves the display as it stands, so a layer change with nothing
                // to compare never blanks it.
                return;
            }

            // If the focused path is not in the current overviewLayer, blank the display,
            // otherwise leave it untouched.
            if (this.overviewLayer.IndexOfRegular(0, focus.Regular, focus.Regularity) == -1)
            {
                // Send the blank path when the overview layer changes - blank when
                // the focused path is not visible in the overview.
                this.genericFunction.SendToDisplays(BlankPath);
            }
        }

        /// <summary>
        /// Private TSF that behaves like a deep read-only agnostic function but does not
        /// store input values.
        /// </summary>
        private sealed class MasterFaderPathFunction : AssignerFunction, IProjectItem
        {
            #region Constants
            /// <summary>
            /// Local data version.
            /// </summary>
            private const int DataMajorVersion = 1;

            /// <summary>
            /// Local data revision.
            /// </summary>
            private const int DataMinorVersion = 1;
            #endregion

            #region Member variables
            /// <summary>
            /// Member variable that is set whenever something has changed to dirty the model.
            /// </summary>
            private bool dataChanged;
            #endregion

            /// <summary>
            /// Assigner function constructor
            /// </summary>
            /// <param name="name">Reference name to which it can be saved.</param>
            public MasterFaderPathFunction(string name)
                : base(name, AssignerRegularity.Config, 0, 0, DisplayAs.DisplayFaderPath, null, InputValidity.AlwaysInvalid, OutputValidity.DeepReadOnly, DisplayUnits.Numbers, LedColourType.Unused, true)
            {
                // Without a project client the function still drives the displays, but its path is
                // neither saved nor restored with the project.
                if (Singleton<Project>.Instance.Client != null)
                {
                    // Add this item as project item
                    Singleton<Project>.Instance.Client.AddProjectItem(
                        this,
                        MementoSerializationScheme.DataContractSerialization,
                        false);

                    // And explicitly add its memento as known type for the project
                    Singleton<Project>.Instance.Client.AddDataContractLz4Serialization(
                        this,
                        new List<Type> { typeof(MasterFaderPathMemento) });
                }
            }

            #region Fields
            /// <summary>
            /// Trace source
            /// </summary>
            private static readonly SeverityTraceSource Trace = new SeverityTraceSource("MasterFaderPath");
            #endregion

            #region Overrides of base methods
            /// <summary>
            /// Generic value processing method.
            /// </summary>
            /// <param name="e">Value for which to carry out processing.</param>
            protected override void Input(ValueEventArgs e)
            {
                // Ignore anything that is not a path value.
                var value = e as RegularityRegularValueEventArgs;
                // Only path values carry a regularity and regular to display; any other value type
                // is dropped so that the last displayed value always stays a path value.
                if (value == null)
                {
                    return;
                }

                // Return if the value has not changed
                if (value.Equals(this.LastDisplayedValue))
                {
                    // Skipping an unchanged value keeps the unsaved-data flag clear, so a repeat
                    // of the same path never marks the project dirty.
                    return;
                }

                // Return if this value is a slave value.
                if (AssignerRegularityHelper.IsSlaveRegularity(value.Regularity))
                {
                    // Slave regularity values are never shown or saved here, so the master display
                    // and the saved path keep the last non-slave path.
                    return;
                }

                // Send the value.
                this.SendToDisplays(value);
                // The flag is set only after a real change has been sent, which is what makes the
                // project offer to save this item.
                this.dataChanged = true;
            }
            #endregion

            #region IProjectItem implementation
            /// <summary>
            /// Gets the name of the file (object) for this item.
            /// </summary>
            /// <returns>Filename of this file.</returns>
            string IProjectItem.Name()
            {
                // This name is also the saved file name, so changing it stops an existing project
                // from finding its saved path.
                return "MasterFaderPath";
            }

            /// <summary>
            /// Gets the file name for this project item.
            /// </summary>
            /// <returns>The actual save position and name.</returns>
            string IProjectItem.FileName()
            {
                // The file name is the item name itself, so the two can never differ.
                return ((IProjectItem)this).Name();
            }

            /// <summary>
            /// Returns the current major data version.
            /// </summary>
            /// <returns>Current data major version.</returns>
            int IProjectItem.DataMajorVersion()
            {
                // A saved file with a higher major version than this one is refused by the version
                // check below.
                return DataMajorVersion;
            }

            /// <summary>
            /// Returns the current data minor version.
            /// </summary>
            /// <returns>Current data minor version.</returns>
            int IProjectItem.DataMinorVersion()
            {
                // The minor version is written with each save but is not checked on load.
                return DataMinorVersion;
            }

            /// <summary>
            /// Returns whether there is unsaved data flag.
            /// </summary>
            /// <returns>True if there is unsaved data.</returns>
            bool IProjectItem.UnsavedData()
            {
                // The flag is cleared only when the project clears it after a save; loading a path
                // does not set it.
                return this.dataChanged;
            }

            /// <summary>
            /// Clears the unsaved data flag for this item.
            /// </summary>
            void IProjectItem.ClearUnsavedDataFlag()
            {
                // Cleared by the project once the item is saved, so the next real path change
                // marks it dirty again.
                this.dataChanged = false;
            }

            /// <summary>
            /// Saves the project item data to the memento and sets the <paramref name="projectMemento"/>.
            /// </summary>
            [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "projectMemento")]
            void IProjectItem.Save(out ProjectItemMemento projectMemento)
            {
                // The last displayed value may be the blank path or may not be a path value at
                // all; in the second case the saved path is null, and loading then leaves the
                // display untouched.
                var memento = new MasterFaderPathMemento { Path = this.LastDisplayedValue as RegularityRegularValueEventArgs };
                // The interface members are explicit implementations, so they can only be reached
                // through the interface reference.
                var target = this as IProjectItem;
                // The memento is saved with the current unsaved-data state, taken before the
                // project clears the flag.
                projectMemento = new ProjectItemMemento(memento,
                    target.Name(),
                    target.FileName(),
                    target.DataMajorVersion(),
                    target.DataMinorVersion(),
                    target.UnsavedData());
            }

            /// <summary>
            /// Loads the memento <paramref name="projectItem"/>.
            /// </summary>
            void IProjectItem.Load(ProjectItemMemento projectItem)
            {
                // A missing item or memento is reported as an exception rather than ignored, so
                // the project loader sees the failure.
                if (projectItem == null || projectItem.Memento == null)
                {
                    throw new NullReferenceException("Memento is null.");
                }

                // A memento of any other type means the file does not belong to this item; the
                // error names both types.
                var memento = projectItem.Memento as MasterFaderPathMemento;
                // A memento of another type is reported rather than ignored, so the loader sees a
                // mismatched file.
                if (memento == null)
                {
                    throw new InvalidCastException(
                        string.Format(
                            "Memento is of type {0}, but expected {1}.",
                            projectItem.Memento.GetType(),
                            typeof(MasterFaderPathMemento)));
                }

                // A null path, which is what an item saved from a non-path display value reads
                // back as, leaves the current display as it is.
                if (memento.Path == null)
                {
                    // Returning here keeps the current display when no path was saved.
                    return;
                }

                // The restored path goes straight to the displays without setting the unsaved-data
                // flag, so loading a project does not make it dirty.
                this.SendToDisplays(memento.Path);
            }

            /// <summary>
            /// Drains the load files thread.
            /// </summary>
            void IProjectItem.WaitForLoadCompletion()
            {
                // Never called as no load thread.
            }

            /// <summary>
            /// Clear project item
            /// </summary>
            void IProjectItem.Clear()
            {
                // Clearing the project shows the same unused path, with regular 0, that the master
                // uses for its blank display.
                this.SendToDisplays(new RegularityRegularValueEventArgs(AssignerRegularity.Unused, 0));
            }

            /// <summary>
            /// Shutdown any threads as a safe exception.
            /// </summary>
            void IProjectItem.SafeShutdown()
            {
                // No resources need releasing.
            }

            /// <summary>
            /// Wait for the drain safe shutdown thread.
            /// </summary>
            void IProjectItem.WaitForSafeShutdownCompletion()
            {
                // No resources need releasing.
            }

            /// <summary>
            /// Checks data version is valid, if not throws an appropriate exception
            /// </summary>
            /// <param name="majorVersion">The file's major version.</param>
            /// <returns>True if the version is good.</returns>
            bool IProjectItem.CheckValidDataVersion(int majorVersion)
            {
                // Files from this major version or earlier are accepted; a file from a newer major
                // version is refused.
                return majorVersion <= ((IProjectItem)this).DataMajorVersion();
            }
            #endregion
        }
    }

    /// <summary>
    /// <para>Memento holding the saved version of a master fader path.</para>
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes")]
    public class MasterFaderPathMemento : ProjectMemento
    {
        #region Member variables
        /// <summary>
        /// Private member variable to store the value.
        /// </summary>
        private RegularityRegularValueEventArgs focusPathValue;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the path value in the memento
        /// </summary>
        [DataMember]
        public RegularityRegularValueEventArgs Path
        {
            // The getter returns the stored path value as it is.
            get
            {
                // This may be null when the saved display value was not a path value.
                return this.focusPathValue;
            }

            // Also set after deserialisation to fill the path in from the snapshot.
            set
            {
                // Stores the value as given; a null is kept and read back as null.
                this.focusPathValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        [DataMember]
        public RegularValueEventArgs Snapshot { get; private set; }
        #endregion

        /// <summary>
        /// After deserialisation, builds the path from the snapshot when no path was saved.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        private void MigrateSnapshot(StreamingContext context)
        {
            // The snapshot is used only when no path was read, so a saved path always wins over a
            // snapshot.
            if (this.Snapshot != null && this.Path == null)
            {
                // The snapshot's regularity and regular are copied into a new path value, so the
                // two objects are not shared.
                this.Path = new RegularityRegularValueEventArgs(this.Snapshot.Regularity, this.Snapshot.Regular);
            }
        }
    }
}
