/*
 * Presents the decoder's six-leg output meter together with two string-list controls for input and
 * format leg labels. The view model keeps its own array of six output labels. That array is
 * refilled from the meter's per-bar info once at construction and again whenever the meter's
 * SingleMeterBars property changes. LoadInScope only binds the meter and the two label lists to
 * the scope by name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class LtRtDecoderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        // Const
        private const int NumOutputMeterLegs = 6;

        #region Construction
        public LtRtDecoderViewModel()
        {
            // Initialize the labels
            outputMeterLabels = Enumerable.Range( 0, NumOutputMeterLegs ).Select( i => string.Empty ).ToArray();

            AddChildren(
                outputMeter = new MeterViewModel
                {
                    MaxDisplayBars = NumOutputMeterLegs
                },
                inputLabels = new StringListAssignerControlViewModel(),
                formatLabels = new StringListAssignerControlViewModel()
            );


            // Make sure we react to the user changing the meter settings 
            OutputMeter.PropertyChanged += OutputMeterPropertyChanged;

            // From the starting meter states determine any output meter labels
            UpdateOutputMeterLabels();
        }
        #endregion

        #region Public Properties
        public EffectsRackType EffectType => EffectsRackType.LtRtDecoder;

        public  MeterViewModel OutputMeter { get { return outputMeter; } }
        public string[] OutputMeterLabels { get { return outputMeterLabels; } }

        public StringListAssignerControlViewModel InputLegLabels { get { return inputLabels; } }
        public StringListAssignerControlViewModel FormatLegLabels { get { return formatLabels; } }
        #endregion

        #region Implementation
        private void OutputMeterPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == "SingleMeterBars" )
            {
                UpdateOutputMeterLabels();
            }
        }

        private void UpdateOutputMeterLabels()
        {
            List<SingleMeterBarInfo> bars = OutputMeter.SingleMeterBars;

            // Labels are copied only when the meter reports exactly six bars. A null list or any
            // other count, such as five bars, clears all six labels to empty instead of filling
            // part of the array.
            if ( bars != null && bars.Count == NumOutputMeterLegs )
            {
                for ( int i = 0; i < NumOutputMeterLegs; i++ )
                {
                    outputMeterLabels[i] = bars[i].Label;
                }
            }
            else
            {
                for ( int i = 0; i < NumOutputMeterLegs; i++ )
                {
                    outputMeterLabels[i] = string.Empty;
                }
            }
            // This notification is raised on every update, even when nothing changed, because the
            // array instance stays the same and listeners would otherwise not see the new element
            // values.
            OnPropertyChanged("OutputMeterLabels");
        }
        #endregion

        #region ILoadsInAssignerScope Members

        public void LoadInScope( AssignerScope assignerScope )
        {
            //  Child Models
            assignerScope.BuildAssignerControl(OutputMeter, "OutputMeter");

            // Child Controls
            assignerScope.BuildAssignerControl(InputLegLabels, "InputLegLabels");
            assignerScope.BuildAssignerControl(FormatLegLabels, "FormatLegLabels");
        }
        #endregion

        #region Private Data
        private readonly MeterViewModel outputMeter;
        private readonly string[] outputMeterLabels;
        private readonly StringListAssignerControlViewModel inputLabels, formatLabels;
        #endregion
    }
}
