/*
 * Mirrors one effects rack slot's content for display and sends type changes back out.
 * HandleDisplay turns EffectsRackSlotContentValueEventArgs into a RackEffect, a display name,
 * slave regulars zipped with labels, a DSP percentage and a secondary input count. It applies
 * these only while OutputValid is Valid. HandlePrepare resets type, text and secondary inputs
 * whenever output is not valid. Setting RackEffectType does not store anything: it sends a
 * SetEffectsRackSlotValueEventArgs. The backing rackEffect is replaced only by SetRackEffect.
 * Changes are republished through RackTypeChanged and RackSlavesAndLabelsChanged.
 */
namespace PRIRORA.Effects.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using AssignerLib;

    using DisplayUtils;

    using NetworkTypes;

    using Severity;

    using UIFramework.Assigner;

    public class FxDisplayViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Text shown for a Passive slot and after a reset when output is invalid.
        /// </summary>
        private const string Deactivated = "";
        private static readonly SeverityTraceSource SeverityTraceSource = new SeverityTraceSource("FxDisplayVM");

        private double fxDspUsage;

        private string fxName = Deactivated;

        private List<Tuple<int, string>> fxSlaveRegularsAndLabels;

        private AssignerRegularity fxSlaveRegularity;

        private RackEffect rackEffect = new RackEffect();

        private int numSecondaryInputElements;

        public FxDisplayViewModel()
        {
        }

        public double FxDspUsage
        {
            get => this.fxDspUsage;

            private set
            {
                this.fxDspUsage = value;
                this.OnPropertyChanged();
            }
        }

        public string FxDisplayText
        {
            get => this.fxName;

            set
            {
                // There is no equality check, so every assignment notifies both this property and
                // RackEffectType.
                this.fxName = value;
                this.OnPropertyChanged();

                //HACK to update kicking the other one. go for quick and dirty
                this.OnPropertyChanged(nameof(this.RackEffectType));
            }
        }

        public RackEffect RackEffectType
        {
            get => this.rackEffect;

            set
            {
                var rackType = value;
                // For any type other than Passive, a zero block count is logged as an error and
                // raised to 1 before sending.
                if (rackType.RackType != EffectsRackType.Passive)
                {
                    //Just in case...
                    if (rackType.NumBlocks == 0)
                    {
                        SeverityTraceSource.TraceEvent(
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            $"FxDisplayViewModel: request to set type {rackType.RackType} with 0 blocks");
                        rackType.NumBlocks = 1;
                    }
                }

                // Nothing is sent when there is no EventAssignerControl. The getter keeps
                // returning the last displayed effect until SetRackEffect runs.
                this.EventAssignerControl?.Send(
                    new SetEffectsRackSlotValueEventArgs(
                        rackType.RackType,
                        rackType.NumBlocks,
                        rackType.GetNumLegsPerBlock(),
                        rackType.FormatId));
            }
        }

        public List<Tuple<int, string>> FxSlaveRegularsAndLabels
        {
            get => this.fxSlaveRegularsAndLabels;

            private set
            {
                // Every assignment, even of the same list, raises PropertyChanged and then
                // RackSlavesAndLabelsChanged.
                this.fxSlaveRegularsAndLabels = value;
                this.OnPropertyChanged();

                this.OnRackSlavesAndLabelsChanged();
            }
        }

        public AssignerRegularity FxSlaveRegularity
        {
            get => this.fxSlaveRegularity;

            private set
            {
                // Equal values are dropped without notification.
                if (value == this.fxSlaveRegularity)
                {
                    return;
                }

                this.fxSlaveRegularity = value;
                this.OnPropertyChanged();
            }
        }

        public event EventHandler NumSecondaryInputElementsChanged;

        public int NumSecondaryInputElements
        {
            get => this.numSecondaryInputElements;

            private set
            {
                if (this.numSecondaryInputElements == value)
                {
                    return;
                }

                this.numSecondaryInputElements = value;
                // Subscribers to NumSecondaryInputElementsChanged run before PropertyChanged is
                // raised.
                this.NumSecondaryInputElementsChanged?.Invoke(this, EventArgs.Empty);

                this.OnPropertyChanged();
            }
        }

        private void SetRackEffect(RackEffect rackType)
        {
            // The field is stored before notifying, so RackTypeChanged handlers read the new value
            // through RackEffectType.
            this.rackEffect = rackType;
            //HACK to update send-out to DSP
            this.OnPropertyChanged(nameof(this.RackEffectType));

            this.OnRackTypeChanged();
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // When output is not valid, the slot shows a default RackEffect, empty text and zero
            // secondary inputs. Regulars, labels, regularity and DSP usage keep their last values.
            if (this.OutputValid != OutputValidity.Valid)
            {
                this.SetRackEffect(new RackEffect());
                this.FxDisplayText = Deactivated;
                this.NumSecondaryInputElements = 0;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is EffectsRackSlotContentValueEventArgs effectsRackSlotContentValueEventArgs)
            {
                string newName = effectsRackSlotContentValueEventArgs.EffectsRackType == EffectsRackType.Passive
                                     ? Deactivated
                                     : EffectsRackTypeNames.FullDisplayName(
                                         effectsRackSlotContentValueEventArgs.EffectsRackType);

                // ChannelMode is derived from the format name together with the element count.
                var chtype = new RackEffect
                                 {
                                     RackType = effectsRackSlotContentValueEventArgs.EffectsRackType,
                                     ChannelMode = ChannelModesUtilities.GetChannelMode(
                                         effectsRackSlotContentValueEventArgs.FormatName,
                                         effectsRackSlotContentValueEventArgs.NumElements)
                                 };

                // Zip pairs items by position and stops at the shorter sequence. For example, 3
                // regulars and 2 labels give 2 pairs.
                var labels = effectsRackSlotContentValueEventArgs.SlaveRegulars
                    .Zip(effectsRackSlotContentValueEventArgs.ElementComponentLabels, Tuple.Create).ToList();

                // Content is computed either way but applied only when valid. Otherwise the reset
                // from HandlePrepare stays in place.
                if (this.OutputValid == OutputValidity.Valid)
                {
                    // SetRackEffect runs first, so RackTypeChanged fires before the text changes.
                    // FxDisplayText then notifies RackEffectType a second time.
                    this.SetRackEffect(chtype);
                    this.FxDisplayText = newName;
                    this.FxSlaveRegularity = effectsRackSlotContentValueEventArgs.SlaveRegularity;
                    this.FxSlaveRegularsAndLabels = labels;
                    this.FxDspUsage = effectsRackSlotContentValueEventArgs.PercentageDspUsage;
                    this.NumSecondaryInputElements = effectsRackSlotContentValueEventArgs
                        .NumSecondaryInputElements;
                }
            }
        }

        public event RackTypeChangedHandler RackTypeChanged;

        private void OnRackTypeChanged()
        {
            this.RackTypeChanged?.Invoke(this.RackEffectType);
        }

        public event RackSlavesAndLabelsChangedHandler RackSlavesAndLabelsChanged;

        private void OnRackSlavesAndLabelsChanged()
        {
            this.RackSlavesAndLabelsChanged?.Invoke(this.FxSlaveRegularsAndLabels);
        }

        public delegate void RackSlavesAndLabelsChangedHandler(List<Tuple<int, string>> rackSlavesAndLabels);

        public delegate void RackTypeChangedHandler(RackEffect rackType);
    }
}
