/*
 * Presents the down-mixer's two-leg output meter and two string-list controls for input and output
 * leg labels. A fixed two-element label array mirrors the meter's bar labels. It is filled at
 * construction and again each time the meter raises a change for SingleMeterBars. LoadInScope
 * binds the meter and both label lists to the scope under fixed names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class LtRtDownMixerViewModel : ContainerViewModel, ILoadsInAssignerScope
    { 
        #region Construction
        public LtRtDownMixerViewModel()
        {
            // Initialize the labels
            ltRtOutputMeterLabels = new string[] { "", "" };

            AddChildren(
                ltRtOutputMeter = new MeterViewModel
                {
                    MaxDisplayBars = 2
                },
                inputLabels = new StringListAssignerControlViewModel(),
                outputLabels = new StringListAssignerControlViewModel()
            );

            // Make sure we react to the user changing the meter settings 
            LtRtOutputMeter.PropertyChanged += LtRtOutputMeterPropertyChanged;

            // From the starting meter states determine any output meter labels
            UpdateLtRtOutputMeterLabels();
        }
        #endregion

        #region Public Properties
        public EffectsRackType EffectType => EffectsRackType.LtRtDownMixer;

        public MeterViewModel LtRtOutputMeter { get { return ltRtOutputMeter; } }
        public string[] LtRtOutputMeterLabels { get { return ltRtOutputMeterLabels; } }

        public StringListAssignerControlViewModel InputLegLabels { get { return inputLabels; } }
        public StringListAssignerControlViewModel OutputLegLabels { get { return outputLabels; } }
        #endregion

        #region Implementation

        /// <summary>
        /// Other property changes on the meter are ignored; only a change to SingleMeterBars can
        /// alter the labels.
        /// </summary>
        private void LtRtOutputMeterPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == "SingleMeterBars" )
            {
                UpdateLtRtOutputMeterLabels();
            }
        }

        private void UpdateLtRtOutputMeterLabels()
        {
            List<SingleMeterBarInfo> bars = LtRtOutputMeter.SingleMeterBars;

            // Labels are copied only when there are exactly two bars, taken in order as bars[0]
            // and bars[1]. A null list or any other count, such as one bar, resets both labels to
            // empty.
            if ( bars != null && bars.Count == 2 )
            {
                ltRtOutputMeterLabels[0] = bars[0].Label;
                ltRtOutputMeterLabels[1] = bars[1].Label;
            }
            else
            {
                ltRtOutputMeterLabels[0] = "";
                ltRtOutputMeterLabels[1] = "";
            }
            // This notification is raised unconditionally because the array reference never
            // changes; without it, bound views would keep showing the old strings.
            OnPropertyChanged("LtRtOutputMeterLabels");
        }
        #endregion

        #region ILoadsInAssignerScope Members

        public void LoadInScope( AssignerScope assignerScope )
        {
            //  Child Models
            assignerScope.BuildAssignerControl(LtRtOutputMeter, "LtRtOutputMeter");

            // Child Controls
            assignerScope.BuildAssignerControl(InputLegLabels, "InputLegLabels");
            assignerScope.BuildAssignerControl(OutputLegLabels, "OutputLegLabels");
        }
        #endregion

        #region Private Data
        private readonly MeterViewModel ltRtOutputMeter;
        private readonly string[] ltRtOutputMeterLabels;
        private readonly StringListAssignerControlViewModel inputLabels, outputLabels;
        #endregion
    }
}
