/*
 * Holds a transient shaper's controls, with optional label view models for input gain, amount and
 * output gain. The constructor stores the makeLabelViewModels flag, always creates the six core
 * controls, and creates the three labels only when the flag is true. LoadInScope reads the same
 * flag to decide whether to bind the labels, so the two stay in step.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.Effects.ViewModels.Dynamics
{
    public class TransientShaperViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Readonly, so the choice made at construction is the one LoadInScope sees, and label
        /// creation and label binding cannot drift apart.
        /// </summary>
        private readonly bool m_MakeLabelViewModels;

        public TransientShaperViewModel(bool makeLabelViewModels = false)
        {
            this.m_MakeLabelViewModels = makeLabelViewModels;
            // The core controls are created in every case, so these six properties are never null
            // after construction.
            this.AddChildren(
                           this.InputGain = new SelectableRealAssignerControlData(),
                           this.Amount = new SelectableRealAssignerControlData(),
                           this.Speed = new SelectableRealAssignerControlData(),
                           this.Invert = new LedSwitchAssignerControlViewModel(),
                           this.Solo = new LedSwitchAssignerControlViewModel(),
                           this.OutputGain = new SelectableRealAssignerControlData()
                           );

            if (this.m_MakeLabelViewModels)
            {
                this.AddChildren(
                               this.InputGainLabel = new LabelDisplayViewModel(),
                               this.AmountLabel = new LabelDisplayViewModel(),
                               this.OutGainLabel = new LabelDisplayViewModel()
                               );
            }

        }

        /// <summary>
        /// Fixed at Transient for every instance.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.Transient;

        public string TransientShaperImage => "Dynamics\\TransientShaper\\TrnsShap-visual-57.png";

        public SelectableRealAssignerControlData InputGain
        {
            get;
            private set;
        }

        public SelectableRealAssignerControlData Amount
        {
            get;
            private set;
        }

        public SelectableRealAssignerControlData Speed
        {
            get;
            private set;
        }

        public LedSwitchAssignerControlViewModel Invert
        {
            get;
            private set;
        }

        public LedSwitchAssignerControlViewModel Solo
        {
            get;
            private set;
        }

        public SelectableRealAssignerControlData OutputGain
        {
            get;
            private set;
        }

        /// <summary>
        /// Null unless the view was built with makeLabelViewModels set to true, and the same holds
        /// for AmountLabel and OutGainLabel.
        /// </summary>
        public LabelDisplayViewModel InputGainLabel
        {
            get;
            private set;
        }

        public LabelDisplayViewModel AmountLabel
        {
            get;
            private set;
        }

        public LabelDisplayViewModel OutGainLabel
        {
            get;
            private set;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The strings are not the property names: InputGain is bound as "Gain", Solo as
            // "Audition" and OutputGain as "OutGain".
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { InputGain, "Gain" },
                { Amount, "Amount" },
                { Speed, "Speed" },
                { Invert, "Invert" },
                { Solo, "Audition" },
                { OutputGain, "OutGain" }
            });

            // Guarded by the same flag as construction. With the default of false the label
            // properties are null, and a null dictionary key would throw ArgumentNullException, so
            // this second map is built only when the labels exist.
            if (this.m_MakeLabelViewModels)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { InputGainLabel, "GainDisplay" },
                    { AmountLabel, "AmountDisplay" },
                    { OutGainLabel, "OutGainDisplay" }
                });
            }

        }
    }
}
