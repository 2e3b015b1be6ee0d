/*
 * Presents one logical device, a slot and its IO view models, to the UI. It derives completeness,
 * audio format and IO style from its IOs, and keeps an editable label id in step with the
 * labelling service. The constructor subscribes to each IO's completeness event, wires the label
 * text box, computes the derived properties, and defers the labelling setup until imports are
 * ready. A user edit to TslUmdId becomes a register, update or deregister call, chosen by
 * m_activeChangingLabelId. OnImportsReady and the cache events write remote values back into the
 * text and set that flag. Dispose removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    /// Class_ for logical device.
    /// </summary>
    public class LogicalDeviceViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// A single trace source shared by all instances, logging at Information level and above.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Logicals.LogicalDeviceViewModel", SourceLevels.Information);

        private bool m_isComplete;
        private string m_audioFormat;
        private RoutingAssignerArgs.IoStyle m_ioStyle;
        private LabellingCache m_labellingCache;
        /// <summary>
        /// When true, an association is taken to exist remotely, so the next valid id is sent as an
        /// update rather than a registration. It is cleared on empty text, on deregistration, when
        /// no cache is found, or when the cache holds no id for this device.
        /// </summary>
        private bool m_activeChangingLabelId;
        private readonly DomainViewModel m_slotDomainVm;
        private readonly ObservableCollection<LogicalDeviceIoViewModel> m_io;
        private ValueDisplayStringViewModel m_labelId;
        /// <summary>
        /// An explicit backing delegate, so that Dispose can drop every subscriber by setting it to
        /// null.
        /// </summary>
        private EventHandler m_isCompleteChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LogicalDeviceViewModel"/> class.
        /// </summary>
        /// <param name="slotDomain">Slot domain.</param>
        /// <param name="ios">Ios.</param>
        internal LogicalDeviceViewModel(Slot slotDomain, IEnumerable<LogicalDeviceIoViewModel> ios)
        {
            PriroraAssert.Assert(slotDomain != null, "slotDomain is null");
            m_slotDomainVm = new DomainViewModel(slotDomain);
            // The ios sequence is enumerated exactly once here. Lazy sequences from the extension
            // methods are therefore materialised into fixed instances.
            m_io = new ObservableCollection<LogicalDeviceIoViewModel>(ios);

            // Every IO passed in is subscribed, so a completeness change in any one of them
            // recomputes the device's completeness.
            foreach (var io in Io)
                io.IsCompleteChanged += OnIoIsCompleteChanged;

            TslUmdId = new ValueDisplayStringViewModel();
            TslUmdId.InputTextChanged += OnLabelIdTextChanged;

            // The derived values are computed after the subscriptions are in place. m_isComplete
            // starts false, so a device whose IOs are all complete flips to true here and raises
            // its events.
            UpdateIsComplete();
            UpdateAudioFormatAndIoStyle();

            // The labelling cache is obtained in OnImportsReady. Until it runs, remote label
            // changes are not received.
            Imports.Instance.CallWhenReady(OnImportsReady);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the domain.
        /// </summary>
        public DomainViewModel Domain => m_slotDomainVm;

        /// <summary>
        /// Gets the io.
        /// </summary>
        public ObservableCollection<LogicalDeviceIoViewModel> Io => m_io;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public ValueDisplayStringViewModel TslUmdId
        {
            get { return m_labelId; }
            set { m_labelId = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is complete.
        /// </summary>
        /// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
        public bool IsComplete
        {
            get
            {
                return m_isComplete;
            }
            private set
            {
                // Both IsCompleteChanged and PropertyChanged are raised only on a real change, in
                // that order.
                if (m_isComplete == value)
                    return; // No change

                m_isComplete = value;
                OnIsCompleteChanged();
                OnPropertyChanged(nameof(IsComplete));
            }
        }

        private void UpdateIsComplete()
        {
            // All returns true for an empty collection, so a device with no IOs counts as
            // complete.
            IsComplete = Io.All(ioVm => ioVm.IsComplete);
        }

        /// <summary>
        /// Occurs when <see cref="IsComplete"/> changes.
        /// </summary>
        public event EventHandler IsCompleteChanged
        {
            add
            {
                m_isCompleteChanged += value;
            }
            remove
            {
                m_isCompleteChanged -= value;
            }
        }

        private void OnIsCompleteChanged()
        {
            m_isCompleteChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnIoIsCompleteChanged(object sender, EventArgs e)
        {
            UpdateIsComplete();
        }

        /// <summary>
        /// Gets the audio format.
        /// </summary>
        /// <value>
        /// The audio format.
        /// </value>
        public string AudioFormat
        {
            get
            {
                return m_audioFormat;
            }
            private set
            {
                if (m_audioFormat == value) return; // No change
                m_audioFormat = value;
                OnPropertyChanged(nameof(AudioFormat));
            }
        }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public RoutingAssignerArgs.IoStyle IoStyle
        {
            get
            {
                return m_ioStyle;
            }
            private set
            {
                if (m_ioStyle == value) return; // No change
                m_ioStyle = value;
                OnPropertyChanged(nameof(IoStyle));
            }
        }
        
        private void UpdateAudioFormatAndIoStyle()
        {
            // The first IO whose carried signals include the AudioIn flag supplies the format and
            // style. Cast<Io> throws if any IO view model wraps a domain that is not an Io.
            Io io = Io.Select(ioVm => ioVm.IoDomain.Domain).Cast<Io>()
                .FirstOrDefault(ioDomain => ioDomain.CarriedSignals.HasBitFlag(Signals.AudioIn));

            // With no audio-input IO the format is empty and the style None rather than null.
            AudioFormat = io != null ? io.GetTagValue("Format") : string.Empty;
            IoStyle = io != null ? io.IOStyle : RoutingAssignerArgs.IoStyle.None;
        }

        #endregion

        #region Methods

        private void OnLabelIdTextChanged(object sender, EventArgs e)
        {
            // Empty text deregisters asynchronously and clears the flag, so the next number typed
            // is registered anew.
            if (string.Empty.Equals(TslUmdId.InputText))
            {
                // Deregister label association
                Imports.Instance.AccessServiceAsync<ILabellingService>(
                    service => service.DeregisterLabelAssociation(Domain.Domain.Address));
                m_activeChangingLabelId = false;
                return;
            }

            ushort labelId;
            // Text that is not a whole number from 0 to 65535 is ignored. For example, "70000" or
            // "abc" sends nothing.
            if (!ushort.TryParse(TslUmdId.InputText, out labelId))
            {
                return; // No change or invalid input
            }

            // If "5" is typed and then "6", the first registers the association and sets the flag,
            // and the second becomes an update.
            if (m_activeChangingLabelId)
            {
                // Update label association
                Imports.Instance.AccessServiceAsync<ILabellingService>(
                    service => service.UpdateLabelAssociation(Domain.Domain.Address, labelId));
                return;
            }

            // Register label association
            Imports.Instance.AccessServiceAsync<ILabellingService>(
                service => service.RegisterLabelAssociation(Domain.Domain.Address, labelId));

            // The flag is set as soon as the register call is queued, without waiting for its
            // result.
            m_activeChangingLabelId = true;
        }
        
        private void OnImportsReady(Container dependencies)
        {
            m_labellingCache = dependencies.Get<LabellingCache>();

            // If no LabellingCache is available, the method returns before subscribing, so this
            // device never receives remote label events.
            if (m_labellingCache == null)
            {
                m_activeChangingLabelId = false;
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "Unable to connect with labelling cache for logical device " + Domain.Name + ", labelling won't work.");
                return;
            }

            ushort labelId;
            // A cached id that differs from the text sets the flag before writing the text. A
            // text-change echo, if one is raised, is then sent as an update rather than a
            // registration. When the text already matches, the flag is cleared instead.
            if (m_labellingCache.TryGetLabelId(Domain.Domain.Address, out labelId))
            {
                string labelIdStr = labelId.ToString();
                if (!labelIdStr.Equals(TslUmdId.InputText))
                {
                    m_activeChangingLabelId = true;
                    TslUmdId.InputText = labelIdStr;
                    OnPropertyChanged(nameof(TslUmdId));

                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "Found new label id " + labelIdStr + " for logical device " + Domain.Name + ".");
                }
                else
                {
                    m_activeChangingLabelId = false;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "Retrieved label id " + labelIdStr + " for logical device " + Domain.Name +
                        ", however we already have that value.");
                }
            }
            else
            {
                m_activeChangingLabelId = false;
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "Unable to retrieve label id for logical device " + Domain.Name + ", must not be registered yet.");
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                "Logical device " + Domain.Name + " subscribing to LabelAssociationChanged events.");
            // These subscriptions are undone in Dispose, which checks m_labellingCache for null
            // because the subscriptions may never have been made.
            m_labellingCache.LabelAssociationChanged += OnLabelAssociationChanged;
            m_labellingCache.LabelAssociationDeregistered += OnLabelAssociationDeregistered;
        }

        private void OnLabelAssociationChanged(object sender, LabelAssociationEventArgs e)
        {
            // Events with null arguments, and events for other devices' addresses, are ignored.
            if (e?.LabelAssociation == null)
                return;

            if (e.LabelAssociation.Address != Domain.Domain.Address)
                return;

            // Nothing is written when the text already shows this id, so no extra text change or
            // property notification is raised.
            if (e.LabelAssociation.LabelId.ToString().Equals(TslUmdId.InputText))
                return;

            // The association exists remotely, so the echo of this text change must be an update.
            m_activeChangingLabelId = true;
            TslUmdId.InputText = e.LabelAssociation.LabelId.ToString();
            OnPropertyChanged(nameof(TslUmdId));
        }

        private void OnLabelAssociationDeregistered(object sender, LabelAssociationEventArgs e)
        {
            if (e?.LabelAssociation == null)
                return;

            if (e.LabelAssociation.Address != Domain.Domain.Address)
                return;

            // A deregistered association is expected to carry label id 0. The flag is cleared
            // after the text so that the next id entered is registered rather than updated.
            PriroraAssert.Assert(e.LabelAssociation.LabelId == 0, "LabelId does not equal 0");
            TslUmdId.InputText = string.Empty;
            OnPropertyChanged(nameof(TslUmdId));
            m_activeChangingLabelId = false;
        }

        /// <summary>
        /// Releases resources held by this instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even if an unsubscription throws.
            try
            {
                if (disposing)
                {
                    if (m_labellingCache != null)
                    {
                        m_labellingCache.LabelAssociationChanged -= OnLabelAssociationChanged;
                        m_labellingCache.LabelAssociationDeregistered -= OnLabelAssociationDeregistered;
                        m_labellingCache = null;
                    }
                    if (m_io != null)
                    {
                        foreach (LogicalDeviceIoViewModel io in m_io)
                            io.IsCompleteChanged -= OnIoIsCompleteChanged;

                        // The IOs are unsubscribed before the collection is cleared, because after
                        // Clear they can no longer be reached through it.
                        m_io.Clear();
                    }
                    // Dropping the delegate releases every external IsCompleteChanged subscriber
                    // at once.
                    m_isCompleteChanged = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
