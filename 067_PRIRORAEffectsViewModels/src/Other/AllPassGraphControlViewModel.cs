/*
 * Builds the view model for an all-pass graph panel: eight child controls grouped under one
 * container, plus a MultiEQGraphCalc that is refreshed from the graph display's parameters. When
 * the display raises EQGraphParamsChanged, the handler pushes the display's current EQGraphParams
 * into the calc. LoadInScope then binds each child to a named control in the assigner scope.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Other
{
    public class AllPassGraphControlViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// These four constants are used only as constructor arguments to MultiEQGraphCalc, so
        /// changing them affects the graph calculation alone.
        /// </summary>
        private const double Lo_Fc = 17;
        private const double Hi_Fc = 23000;
        private const int SamplesPerCalc = 1;
        private const int NumOfSamples = 500;

        public AllPassGraphControlViewModel()
        {
            // The last argument evaluates to 180.0, because the 2.0 literal makes this
            // floating-point division.
            GraphCalc = new MultiEQGraphCalc(Lo_Fc, Hi_Fc, NumOfSamples, SamplesPerCalc, false, true, 360/2.0);

            AddChildren(
                AllPassInLed = new LedAssignerControlViewModel(),
                AllPassGraphDisplay = new EQGraphViewModel(),
                AllPassSelected = new LedSwitchAssignerControlViewModel(),
                AllPassFreqAdjust = new RealAssignerControlViewModel(),
                AllPassQAdjust = new RealAssignerControlViewModel(),
                AllPassFreqLabel = new LabelDisplayViewModel(),
                AllPassQLabel = new LabelDisplayViewModel(),
                SecondOrderLed = new LedAssignerControlViewModel());

            // Subscribed after AddChildren because AllPassGraphDisplay is only assigned inside
            // that argument list; subscribing earlier would hit a null reference.
            AllPassGraphDisplay.EQGraphParamsChanged += OnEQGraphParamsChanged;
        }

        public LedAssignerControlViewModel AllPassInLed { get; private set; }
        public EQGraphViewModel AllPassGraphDisplay { get; private set; }
        public LedSwitchAssignerControlViewModel AllPassSelected { get; private set; }
        public RealAssignerControlViewModel AllPassFreqAdjust { get; private set; }
        public RealAssignerControlViewModel AllPassQAdjust { get; private set; }
        public LabelDisplayViewModel AllPassFreqLabel { get; private set; }
        public LabelDisplayViewModel AllPassQLabel { get; private set; }
        public LedAssignerControlViewModel SecondOrderLed { get; private set; }

        public MultiEQGraphCalc GraphCalc { get; private set; }

        private void OnEQGraphParamsChanged(object sender, EventArgs e)
        {
            // The first argument is fixed at 0, so every parameter change goes through the same
            // Update call.
            GraphCalc.Update(0, AllPassGraphDisplay.EQGraphParams);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The strings are scope names, not property names: AllPassFreqAdjust binds as
            // "AllPassFreqThumb" and AllPassFreqLabel as "AllPassFreq". Renaming a property leaves
            // the binding unchanged, but editing a string changes which control it binds to.
            assignerScope.BuildAssignerControls
                (
                new Dictionary<IBuildsAssignerControl, string>
                {
                    {AllPassInLed, "AllPassInLed"},
                    {AllPassGraphDisplay, "AllPassGraphDisplay"},
                    {AllPassSelected, "AllPassSelected"},
                    {AllPassFreqAdjust, "AllPassFreqThumb"},
                    {AllPassQAdjust, "AllPassQThumb"},
                    {AllPassFreqLabel, "AllPassFreq"},
                    {AllPassQLabel, "AllPassQ"},
                    {SecondOrderLed, "SecondOrderLed"}
                }
                );
        }
    }
}
