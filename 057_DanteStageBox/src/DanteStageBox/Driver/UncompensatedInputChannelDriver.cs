using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Analogue input channel driver. 
    /// </summary>
    internal sealed partial class UncompensatedInputChannelDriver : InputChannelDriverBase, IOwnable, IMicGainOwner, ISnapshottable<AnalogueInputParameterId>, ISnapshottable
    {
        #region Construction

        /// <summary>
        /// This is static, so every channel driver writes to one shared trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DanteStageBox.Driver.UncompensatedInputChannelDriver");

        /// <summary>
        /// Builder for analogue input channel.
        /// </summary>
        private IBuildsPriroraConMonDeviceParameters m_builder;

        /// <summary>
        /// Independent reset switch.
        /// </summary>
        private SwitchDeviceParameter m_reset;

        /// <summary>
        /// Analogue input mode.
        /// </summary>
        private AnalogueInputModeDeviceParameter m_analogueInputMode;

        /// <summary>
        /// Overload status.
        /// </summary>
        private SignalOverloadFlagDeviceParameter m_overload;

        /// <summary>
        /// Clip status.
        /// </summary>
        private LatchingFlagDeviceParameter m_clip;

        /// <summary>
        /// Last gain adjustment.
        /// </summary>
        private ResetGainCompensationDeviceParameter m_lastGainAdjustment;

        /// <summary>
        /// Last gain adjustment.
        /// </summary>
        private ResetGainCompensationDeviceParameter m_lastGainAdjustmentPSU;
        
        /// <summary>
        /// Gain adjust operation.
        /// </summary>
        private GainAdjustmentHandler m_gainAdjuster;

        /// <summary>
        /// Disposable that autopad changed handler is registered with.
        /// </summary>
        private IDisposable m_autoPadDisposable;

        /// <summary>
        /// Disposable that reset has changed handler is registered with.
        /// </summary>
        private IDisposable m_resetDisposable;

        /// <summary>
        /// Read-only handling for the auto pad switch. It is the first thing released on dispose.
        /// </summary>
        private AutoPadReadOnlyHandler AUTOPAD_Handler;

        /// <summary>
        /// Holds the ownership context exposed through IOwnable.
        /// </summary>
        private LocalOwnershipEnforcer m_ownershipContext;

        /// <summary>
        /// Backing store for snapshottable parameters.
        /// </summary>
        private EnumeratedParametersCollection<AnalogueInputParameterId> m_propStore;

        /// <summary>
        /// The name.
        /// </summary>
        private StringDeviceParameter m_name;

        /// <summary>
        /// Label.
        /// </summary>
        private StringDeviceParameter m_label;

        /// <summary>
        /// Wall volume parameter.
        /// </summary>
        private GainDeviceParameter m_wallVolume;

        /// <summary>
        /// Line gain parameter, exposed through LineGainParameter.
        /// </summary>
        private GainDeviceParameter m_lineGain;

        /// <summary>
        /// Mic gain compensation.
        /// </summary>
        private CompensatedGainDeviceParameter m_micGainCompensation;

        /// <summary>
        /// Pad enabled.
        /// </summary>
        private SwitchDeviceParameter m_padEnabled;
        
        /// <summary>
        /// AUTOPAD Enabled/Active.
        /// </summary>
        private SwitchDeviceParameter m_autoPadActive;
        /// <summary>
        /// Create the analogue input channel drivers of a slot.
        /// </summary>
        /// <param name="slot">Slot.</param>
        /// <param name="reserved">Unused.</param>
        /// <param name="count">Number of channels to create.</param>
        public static UncompensatedInputChannelDriver[] UnregisterBitmapAndDeleteImage(Slot slot, ushort reserved, ushort count)
        {
            // The slot is a precondition, because every channel driver is built on it.
            PriroraAssert.Assert(slot != null, "slot != null");

            // Channels are numbered from 1, so a count of 4 gives channels 1, 2, 3 and 4. Because
            // count is unsigned, the range can never be negative, and a count of 0 gives an empty
            // array.
            var returnValue = Enumerable.Range(1, count).Select(channel => new UncompensatedInputChannelDriver(slot, channel)).ToArray();

            // These postconditions check one non-null driver per requested channel.
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, obj => obj != null),       "One or more result entries are null.");

            return returnValue;

        }

        /// <summary>
        /// This is private, so instances only come from the factory above, which supplies the
        /// channel numbers.
        /// </summary>
        private UncompensatedInputChannelDriver(Slot slot, int channel)
            : base(slot, channel)
        {
        }

        #endregion

        #region DeviceParameters

        /// <summary>
        /// Gets parameters prefix.
        /// </summary>
        protected override String ParameterNamePrefix
        {
            get { return "DanteStageBox.AnalogueInput."; }
        }

        #endregion

        #region IDevice Members

        /// <summary>
        /// Get the builder for this device.
        /// </summary>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_builder;
        }

        /// <summary>
        /// Snapshottable parameters.
        /// </summary>
        /// <inheritdoc />
		EnumeratedParametersCollection<AnalogueInputParameterId> ISnapshottable<AnalogueInputParameterId>.SnapshotParameters
        {
            get { return m_propStore; }
        }

        /// <summary>
        /// Take a snapshot.
        /// </summary>
        /// <inheritdoc />
        Dictionary<Object, Object> ISnapshottable.TakeSnapshot()
        {
            // This forwards to the generic interface's snapshot extension so both snapshot
            // interfaces share one implementation.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<AnalogueInputParameterId>(this);
        }

        /// <summary>
        /// Apply a snapshot.
        /// </summary>
        /// <inheritdoc />
		Boolean ISnapshottable.ApplySnapshot(Snapshot slot)
        {
            // This delegates to the generic implementation, in the same way as taking a snapshot.
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<AnalogueInputParameterId>(this, slot);
        }

        #endregion

        #region INamable Members

        /// <summary>
        /// Gets name of device.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get { return m_name; }
        }

        #endregion

        #region ILabelable Members

        /// <summary>
        /// Gets label of device.
        /// </summary>
        public override StringDeviceParameter LabelParameter
        {
            get { return m_label; }
        }

        #endregion 

        #region IMicGainOwner Members

        /// <summary>
        /// Gets wall volume parameter.
        /// </summary>
        GainDeviceParameter IMicGainOwner.NavigateAssistantAndDeleteImage
        {
            get { return m_wallVolume; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter is private, so only this driver can replace the line gain parameter.
        /// </summary>
        internal GainDeviceParameter LineGainParameter
        {
            get { return m_lineGain; }
            private set { m_lineGain = value; }
        }

        /// <summary>
        /// Gets reset switch parameter.
        /// </summary>
        public BoolDeviceParameter<Boolean> JoinWindowAndDeleteImage
        {
            get { return m_reset; }
        }

        /// <summary>
        /// Gets analogue input configuration parameter.
        /// </summary>
        public PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode> CheckDriveAndDeleteImage
        {
            get { return m_analogueInputMode; }
        }

        /// <summary>
        /// Gets last gain adjustment handler.
        /// </summary>
        IEnumerable<GainAdjustmentHandler> IMicGainOwner.ReduceDockingPaneAndDeleteImage
        {
            get
            {
                // This is an iterator, so the field is read when the sequence is enumerated, not
                // when the property is read. It always yields exactly one handler.
                yield return m_gainAdjuster;
            }
        }

        void IMicGainOwner.ChangeTreeNodeAndDeleteImage(SwitchDeviceParameter windowSet)
        {
        }

        /// <summary>
        /// Gets compensated gain independent mic gain configuration parameter.
        /// </summary>
        private CompensatedGainDeviceParameter MicGainCompensationPointParameter
        {
            get { return m_micGainCompensation; }
            set { m_micGainCompensation = value; }
        }
        
        /// <summary>
        /// Gets pad configuration parameter.
        /// </summary>
        private SwitchDeviceParameter PadParameter
        {
            get { return m_padEnabled; }
            set { m_padEnabled = value; }
        }

        /// <summary>
        /// Gets auto pad configuration parameter.
        /// </summary>
        private SwitchDeviceParameter AutoPadParameter
        {
            get { return m_autoPadActive; }
            set { m_autoPadActive = value; }
        }

        #endregion

        #region Methods

        public ResetGainCompensationDeviceParameter GenerateMenuAndDeleteImage
        {
            get 
            {
                // Mode value 0 selects m_lastGainAdjustment and every other mode selects
                // m_lastGainAdjustmentPSU, so only one of the two is active at a time. The assert
                // holds that the chosen one has been set.
                var returnValue = (AnalogueInputMode)m_analogueInputMode.Value == 0
                    ? m_lastGainAdjustment 
                    : m_lastGainAdjustmentPSU;

                PriroraAssert.Assert(returnValue != null);
                return returnValue;
            }
        }

        public IEnumerable<BoolDeviceParameter<bool>> EditVectorAndDeleteImage
        {
            // A new array is built on each call, always in the order overload then clip.
            get { return new BoolDeviceParameter<bool>[] { m_overload, m_clip}; }
        }

        public IEnumerable<BoolDeviceParameter<bool>> RebuildBitmapAndDeleteImage
        {
            // Unlike GenerateMenuAndDeleteImage, this always returns both adjustment parameters
            // whatever the input mode.
            get { return new BoolDeviceParameter<bool>[] { m_lastGainAdjustment , m_lastGainAdjustmentPSU}; }
        }

        #endregion

        #region Tracing

        /// <summary>
        /// Gets trace.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }

        #endregion

        #region IOwnable Members
        IOwnershipContext IOwnable.OwnershipContext
        {
            // The ownership context comes from the enforcer, which this driver disposes.
            get { return m_ownershipContext.OwnershipContext; }
        }
        #endregion

        #region Disposing

        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // The disposals run in this order. If one throws, the ones after it in this block
                // do not run.
                if (disposing == true)
                {
                    this.AUTOPAD_Handler.Dispose();
                    m_resetDisposable.Dispose();
                    m_autoPadDisposable.Dispose();
                    m_ownershipContext.Dispose();
                    m_gainAdjuster.Dispose();
                }
            }
            finally
            {
                // This is in finally so the base class still disposes even when one of the
                // disposals above throws.
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
