/*
 * Presents a list of version entries carried by an event assigner control. Assigning Versions does
 * not store the list; it sends the list to the remote as VersionListValueEventArgs. The stored
 * collection is replaced only when HandleDisplay receives such arguments, which then raises a
 * property-change notification followed by ReceivedVersions. Dispose clears the list and the
 * event's subscribers before the base cleanup runs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.UIFramework.Assigner.Versioning
{

    /// <summary>
    /// View Model for viewing/correcting data blob values
    /// </summary>
    public class VersionListAssignerControlViewModel : AssignerControlViewModel
    {
        #region TraceSourcesAndEvents

        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("VersionListAssignerControlViewModel");

        #endregion TraceSourcesAndEvents

        #region FieldsAndAutoProperties

        /// <summary>
        /// Null until versions are first received; it is replaced only in ProcessReceivedVersions
        /// and cleared in Dispose.
        /// </summary>
        private ReadOnlyCollection<VersionData> m_versions;

        #endregion FieldsAndAutoProperties

        #region Constructors

        /// <summary>
        /// Default class constructor
        /// </summary>
        public VersionListAssignerControlViewModel()
        {
        }

        #endregion Constructors

        #region PropertiesAndIndexers

        /// <summary>
        /// Contains all available versions when running in remote or file mode
        /// </summary>
        public ReadOnlyCollection<VersionData> Versions
        {
            get { return m_versions; }
            set
            {
                // The getter keeps returning the last received list, not this value, until
                // HandleDisplay receives versions; a null value fails in ToArray.
                SendVersions(value);
            }
        }

        #endregion PropertiesAndIndexers

        #region Methods

        /// <summary>
        /// Handles versions received via event
        /// </summary>
        /// <param name="args"></param>
        private Boolean ProcessReceivedVersions(VersionListValueEventArgs args)
        {
            // Wrapping the received array means consumers cannot change the list through Versions.
            m_versions = new ReadOnlyCollection<VersionData>(args.Versions);
            OnPropertyChanged("Versions");
            OnReceivedVersions(args);
            return true;
        }

        /// <summary>
        /// Sends values to remote
        /// </summary>
        private void SendVersions(IEnumerable<VersionData> versions)
        {
            // Try send values to remote
            EventAssignerControl.Send(new VersionListValueEventArgs(versions.ToArray()));
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Any other argument type is rejected with ArgumentException rather than ignored.
            VersionListValueEventArgs typedValueEventArgs = valueEventArgs as VersionListValueEventArgs;

            if (typedValueEventArgs == null)
            {
                throw new ArgumentException("Invalid event args", "valueEventArgs");
            }

            if (!ProcessReceivedVersions(typedValueEventArgs))
            {
                s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                     0,
                                     "Failed to process versions received from server");
            }
        }

        /// <summary>
        /// Clean up this object
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // Clearing the event drops references to subscribers, and the finally block
                // ensures the base cleanup runs even if this part throws.
                if (disposing)
                {
                    m_versions = null;
                    ReceivedVersions = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Raised when versions are received
        /// </summary>
        public event EventHandler<VersionListValueEventArgs> ReceivedVersions;

        protected virtual void OnReceivedVersions(VersionListValueEventArgs args)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<VersionListValueEventArgs> temp = ReceivedVersions;
            if (temp != null)
            {
                temp(this, args);
            }
        }

        #endregion Events
    }
}
