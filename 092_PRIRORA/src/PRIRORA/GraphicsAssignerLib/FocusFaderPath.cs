/*
 * Holds the application-wide focus fader path: an assigner function whose displayed value is a
 * regularity and regular pair, saved and loaded as a project item. Initialise must run first. It
 * creates the function and subscribes to the Overview layer. After each change of that layer, the
 * path is reset to the empty value if the selected fader no longer appears in the layer.
 * FocusFaderPathMemento carries the saved path and upgrades the older Snapshot field into Path
 * when it is deserialised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    using Project = PRIRORA.ProjectLib.Project;
    public class FocusFaderPath : Singleton<FocusFaderPath>
    {
        private OverviewLayer _overviewLayer;
        private FocusFaderPathFunction _function;
        /// <summary>
        /// NotSpecified with regular 0 serves as the "no fader selected" value; Clear sends the
        /// same pair.
        /// </summary>
        private static readonly RegularityRegularValueEventArgs NullValue = new RegularityRegularValueEventArgs(AssignerRegularity.NotSpecified, 0);

        public void Initialise()
        {
            _function = new FocusFaderPathFunction("FocusFaderPath");
            // The Overview layer must exist and be an OverviewLayer; otherwise the cast yields
            // null and the subscription on the next line throws.
            _overviewLayer = LayerManager.Instance.GetLayer("Overview") as OverviewLayer;
            _overviewLayer.OnLayerChanged += MaybeClearSelectedFader;
        }

        private void MaybeClearSelectedFader(int oldLayer, int newLayer)
        {
            RegularityRegularValueEventArgs selectedFader = _function.LastDisplayedValue as RegularityRegularValueEventArgs;
            // LastDisplayedValue is null until a path is first shown, because the function starts
            // with a null value.
            if (selectedFader == null || _overviewLayer == null)
            {
                return;
            }

            // A lookup result of -1 is treated as the fader having left the overview layer, so the
            // displayed path is reset.
            if (_overviewLayer.IndexOfRegular(0, selectedFader.Regular, selectedFader.Regularity) == -1)
            {
                _function.SendToDisplays(NullValue);
            }
        }

        private sealed class FocusFaderPathFunction : AssignerFunction, IProjectItem
        {
            private const int StorageMajorVersion = 1;
            private const int StorageMinorVersion = 1;
            private bool _unsaved;

            public FocusFaderPathFunction(string name) : base(name, AssignerRegularity.Application, 0, 0, DisplayAs.PanelRegularRegularity, null)
            {
                // The function is registered for saving and loading only when a project client
                // exists; without one, the path is never persisted.
                if (Singleton<Project>.Instance.Client != null)
                {
                    Singleton<Project>.Instance.Client.AddProjectItem(this, MementoSerializationScheme.ProgObjectFlag, false);
                    Singleton<Project>.Instance.Client.AddDataContractLz4Serialization(this, new List<Type> { typeof(FocusFaderPathMemento) });
                }
            }

            private static readonly SeverityTraceSource Debug = new SeverityTraceSource("FocusFaderPath");

            protected override void Input(ValueEventArgs e)
            {

                RegularityRegularValueEventArgs val = e as RegularityRegularValueEventArgs;
                if (val == null)
                {
                    return;
                }

                // An unchanged path is dropped here, so repeating the current value does not mark
                // the project as unsaved.
                if (val.Equals(LastDisplayedValue))
                {
                    return;
                }

                // Paths on slave regularities are rejected and never become the focus path.
                if (AssignerRegularityHelper.IsSlaveRegularity(val.Regularity))
                {
                    return;
                }

                SendToDisplays(val);
                _unsaved = true;
            }

            string IProjectItem.Name()
            {
                return "FocusFaderPath";
            }

            string IProjectItem.FileName()
            {
                return ((IProjectItem)this).Name();
            }

            int IProjectItem.DataMajorVersion()
            {
                return StorageMajorVersion;
            }

            int IProjectItem.DataMinorVersion()
            {
                return StorageMinorVersion;
            }

            bool IProjectItem.UnsavedData()
            {
                return _unsaved;
            }

            void IProjectItem.ClearUnsavedDataFlag()
            {
                _unsaved = false;
            }

            /// <summary>
            /// The saved path is null when the last displayed value is not a regularity and regular
            /// pair, and the current unsaved flag is stored with it.
            /// </summary>
            void IProjectItem.Save(out ProjectItemMemento memento)
            {
                FocusFaderPathMemento extMemento = new FocusFaderPathMemento
                {
                    Path = LastDisplayedValue as RegularityRegularValueEventArgs
                };

                memento = new ProjectItemMemento(extMemento, ((IProjectItem)this).Name(), ((IProjectItem)this).FileName(), ((IProjectItem)this).DataMajorVersion(), ((IProjectItem)this).DataMinorVersion(), ((IProjectItem)this).UnsavedData());
            }

            /// <summary>
            /// A null memento or one of the wrong type throws. A memento with no Path leaves the
            /// current display unchanged, and loading never sets the unsaved flag.
            /// </summary>
            void IProjectItem.Load(ProjectItemMemento memento)
            {
                if (memento == null || memento.Memento == null) { throw new NullReferenceException("Memento is null."); }

                FocusFaderPathMemento extMemento = memento.Memento as FocusFaderPathMemento;
                if (extMemento == null)
                {
                    throw new InvalidCastException(string.Format("Memento is of type {0}, but expected {1}.", memento.Memento.GetType(), typeof(FocusFaderPathMemento)));
                }

                if (extMemento.Path == null)
                {
                    return;
                }

                SendToDisplays(extMemento.Path);
            }

            void IProjectItem.WaitForLoadCompletion() { /* Not supported */ }
            void IProjectItem.Clear()
            {
                SendToDisplays(new RegularityRegularValueEventArgs(AssignerRegularity.NotSpecified, 0));
            }
            void IProjectItem.SafeShutdown() { /* Not supported */ }
            void IProjectItem.WaitForSafeShutdownCompletion() { /* Not supported */ }

            /// <summary>
            /// Data with major version 1 or lower is accepted; any newer major version is rejected.
            /// </summary>
            bool IProjectItem.CheckValidDataVersion(int major)
            {
                return major <= ((IProjectItem)this).DataMajorVersion();
            }
        }
    }
    /// <summary>
    /// The contract namespace is fixed to the NetworkTypes schema, so the serialised name does not
    /// follow this class's CLR namespace.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/PRIRORA.NetworkTypes")]
    public class FocusFaderPathMemento : ProjectMemento
    {
        private RegularityRegularValueEventArgs _path;
        /// <summary>
        /// Obsolete -- replaced by Path, but must be kept in to load older projects that use it.
        /// </summary>
        private RegularValueEventArgs _snapshot;

        [DataMember]
        public RegularityRegularValueEventArgs Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        [DataMember]
        public RegularValueEventArgs Snapshot
        {
            get
            {
                return this._snapshot;
            }
            private set
            {
                this._snapshot = value;
            }
        }

        /// <summary>
        /// Runs after deserialisation: data that has only Snapshot gets a Path built from its
        /// regularity and regular. When both are present, Path is kept as it is.
        /// </summary>
        [OnDeserialized]
        private void UpgradeSnapshot(StreamingContext context)
        {
            if (this.Snapshot != null && this.Path == null)
            {
                this.Path = new RegularityRegularValueEventArgs(this.Snapshot.Regularity, this.Snapshot.Regular);
            }
        }
    }
}
