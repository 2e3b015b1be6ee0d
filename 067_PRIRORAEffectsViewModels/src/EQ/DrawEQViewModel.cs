/*
 * Configures a drawn contour EQ with 32 node bands numbered 1 to 32, an EQ graph sampled at 500
 * points and a DSP usage display. Loading into an assigner scope builds the base bands first, then
 * the graph control named Graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using static System.Math;

namespace PRIRORA.Effects.ViewModels.EQ
{
    public class DrawEQViewModel : BandedEQViewModel
    {
        #region Constructor

        public DrawEQViewModel() 
            : base(GenerateDefaultBands())
        {
            AddChildren(EQGraph = new EQGraphViewModel{PlotPoints = NumberOfGraphPlotPoints}, 
                DspUsage = new DspUsageViewModel());
        }
        
        #endregion

        #region Constants

        public const int NumberOfBands = 32;

        public const int NumberOfGraphPlotPoints = 500;
        
        /// <summary>
        /// The plot range reaches a sixth of an octave past each end of the 16 Hz to 20 kHz span:
        /// 16 × 2^(−1/6) ≈ 14.25 Hz and 20000 × 2^(1/6) ≈ 22449 Hz.
        /// </summary>
        public static readonly double MinimumPlotFrequencyHz = 16d * Pow(2d, -1d / 6);
        
        public static readonly double MaximumPlotFrequencyHz = 20000d * Pow(2d, 1d / 6);

        #endregion

        #region Properties

        public string DrawEqImage
        {
            get { return "EQ\\Contour\\ContEQ-57.png"; }
        }
        
        public EffectsRackType EffectType
        {
            get { return EffectsRackType._10BandDrawEqMono; }
        }

        private static IEnumerable<BandViewModel> GenerateDefaultBands()
        {
           // The sequence is deferred, so the bands are created only when it is enumerated.
           return Enumerable.Range(1, NumberOfBands).Select(number => new NodeBandViewModel(number));
        }

        public EQGraphViewModel EQGraph { get; }

        public MultiEQGraphCalc MultiGraphCalc { get; }

        public DspUsageViewModel DspUsage { get; }

        #endregion
    
        #region ILoadsInAssignerScope

        public override void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadInScope(assignerScope);

            EQGraph.BuildAssignerControl(assignerScope, "Graph");
        }

        #endregion
    }
}
