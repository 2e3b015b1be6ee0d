/*
 * Holds the controls of a function generator panel: four LED switches, two selectable real values
 * for frequency and gain, four real-valued graph controls, and two optional labels. A constructor
 * flag decides once whether the labels exist. LoadInScope reads the same stored flag, so it binds
 * exactly the children that were created. Every child is bound to the scope under a fixed name.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public class FunctionGeneratorViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Construction
        /// <summary>
        /// The flag is kept in a readonly field because LoadInScope must later agree with it. With
        /// the default value of false, FreqLabel and GainLabel stay null.
        /// </summary>
        public FunctionGeneratorViewModel( bool makeLabelViewModel = false )
        {
            makeLabels = makeLabelViewModel;

            AddChildren(
                OneKTone = new LedSwitchAssignerControlViewModel(),
                Oscillator = new LedSwitchAssignerControlViewModel(),
                PinkNoise = new LedSwitchAssignerControlViewModel(),
                WhiteNoise = new LedSwitchAssignerControlViewModel(),

                Freq = new SelectableRealAssignerControlData(),
                Gain = new SelectableRealAssignerControlData(),

                WhiteNoiseGraph = new RealAssignerControlViewModel(),
                PinkNoiseGraph = new RealAssignerControlViewModel(),
                OscillatorGraph = new RealAssignerControlViewModel(),
                OneKGraph = new RealAssignerControlViewModel());

            if ( makeLabels )
            {
                AddChildren(
                    FreqLabel = new LabelDisplayViewModel(),
                    GainLabel = new LabelDisplayViewModel()
                    );
            }

        }
        #endregion

        #region Public Properties
        public EffectsRackType EffectType => EffectsRackType.FunctionGenerator;

        public LedSwitchAssignerControlViewModel OneKTone { get; private set; }
        public LedSwitchAssignerControlViewModel Oscillator { get; private set; }
        public LedSwitchAssignerControlViewModel PinkNoise { get; private set; }
        public LedSwitchAssignerControlViewModel WhiteNoise { get; private set; }
      
        public SelectableRealAssignerControlData Freq { get; private set; }
        public SelectableRealAssignerControlData Gain { get; private set; }

        public RealAssignerControlViewModel WhiteNoiseGraph { get; private set; }
        public RealAssignerControlViewModel PinkNoiseGraph { get; private set; }
        public RealAssignerControlViewModel OscillatorGraph { get; private set; }
        public RealAssignerControlViewModel OneKGraph { get; private set; }

        /// <summary>
        /// These two stay null unless the constructor was called with makeLabelViewModel set to
        /// true.
        /// </summary>
        public LabelDisplayViewModel FreqLabel { get; private set; }
        public LabelDisplayViewModel GainLabel { get; private set; }
        #endregion

        #region Private Data

        private readonly bool makeLabels;

        #endregion

        #region ILoadsInAssignerScope Members

        /// <summary>
        /// This method is virtual so that a derived panel can bind further controls. The names are
        /// passed verbatim; for example, OneKGraph binds as "1kGraph" and OneKTone binds as
        /// "1KTone".
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                  new Dictionary<IBuildsAssignerControl, string>
                  {
                      {OneKTone, "1KTone"},
                      {Oscillator, "Oscillator"},
                      {PinkNoise, "PinkNoise"},
                      {WhiteNoise, "WhiteNoise"},

                      {Freq, "Freq"},
                      {Gain, "Gain"},

                      {WhiteNoiseGraph, "WhiteNoiseGraph"},
                      {PinkNoiseGraph, "PinkNoiseGraph"},
                      {OscillatorGraph, "OscillatorGraph"},
                      {OneKGraph, "1kGraph"},
                  });

            // This uses the same flag as the constructor. Without the check, the label properties
            // would be null dictionary keys, and the Dictionary initializer throws on a null key
            // before any control is built.
            if ( makeLabels )
            {
                assignerScope.BuildAssignerControls(
                        new Dictionary<IBuildsAssignerControl, string>
                        {
                            {FreqLabel, "FreqLabel"},
                            {GainLabel, "GainLabel"}
                        });
            }
        }

        #endregion
    }
}
