/*
 * Holds the view models for a loudness-range histogram: a graph plus min and max range meters,
 * which are either borrowed from an owner or created here. Static helpers convert between loudness
 * values and one of 120 one-dB bins starting at -70 dBFS. LoadInScope binds the graph, and only
 * those range meters this object created, inside a scope extended with "LRAHistogram.", leaving
 * borrowed meters for their owner to bind.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class LoudnessRangeHistogramViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public const double MinMeterUpdateMs = 200.0;    //max 5Hz

        public const double HistogramMeterNoValue = -1.0;    //special value on meter no value - don't display
        public const int NumHistogramBins = 120;         //120 values for DISPLAY

        const double minimumLoudness = -70.0;    //dBFS
        const double histogramBinSize = 1.0;     //BinSize (in dB)

        /// <summary>
        /// A meter passed in is used but not added as a child, because its owner already holds it;
        /// a null argument gets a fresh meter that is added as a child. The has flags record which
        /// case applied, for use by LoadInScope.
        /// </summary>
        public LoudnessRangeHistogramViewModel(MeterViewModel rangeMin = null, MeterViewModel rangeMax = null)
        {
            AddChildren(new ViewModel[] { 
                            Graph = new MeterGraphViewModel() 
                        });

            hasRangeMin = rangeMin != null;
            if (hasRangeMin)
            {
                RangeMin = rangeMin;
            }
            else
            {
                AddChildren(new ViewModel[] { 
                            RangeMin = new MeterViewModel() 
                        });
            }

            hasRangeMax = rangeMax != null;
            if (hasRangeMax)
            {
                RangeMax = rangeMax;
            }
            else
            {
                AddChildren(new ViewModel[] { 
                            RangeMax = new MeterViewModel() 
                        });
            }
        }

        public LoudnessRangeHistogramViewModel()
            : this(null, null)
        {
        }

        public MeterGraphViewModel Graph { get; private set; }

        public MeterViewModel RangeMin { get; private set; }
        public MeterViewModel RangeMax { get; private set; }

        /// <summary>
        /// Returns the bin's lower edge: bin 10 gives -70 + 10 * 1 = -60 dBFS, and bin 0 gives -70.
        /// </summary>
        public static double BinNumberToLoudness(int bin)
        {
            return minimumLoudness + (bin * histogramBinSize);
        }

        /// <summary>
        /// Bin k covers the range above -70+k up to and including -69+k.
        /// </summary>
        public static int? LoudnessToBinNumber(double loudness)
        {
            double binNumber = (loudness - minimumLoudness) / histogramBinSize;  // 0 -> 120
            int index = (int)System.Math.Floor(binNumber);
            // A value exactly on an edge goes to the bin below. For example, -60.0 gives 10.0,
            // floors to 10, matches, and returns 9, while -59.5 gives 10.5 and stays 10. So
            // BinNumberToLoudness(10) maps back to bin 9.
            if (binNumber.Equals(index))
            {
                index--;
            }

            // Loudness at or below -70 has no bin: -70.0 gives 0, then -1, and returns null.
            if (index < 0)
            {
                return null;
            }
            // Anything above the top edge is clamped into the last bin: 60.0 gives 130, which is
            // returned as 119.
            if (index >= NumHistogramBins)
            {
                index = NumHistogramBins - 1;
            }
            return index;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope is disposed when the block ends.
            using (var childScope = assignerScope.Extend("LRAHistogram."))
            {
                childScope.BuildAssignerControl(Graph, "Graph");
                // A borrowed meter is skipped here, because its owner binds it;
                // LoudnessMeterViewModel binds its own LoudnessRangeMin and LoudnessRangeMax.
                if (!hasRangeMin)
                {
                    childScope.BuildAssignerControl(RangeMin, "RangeMin");
                }

                if (!hasRangeMax)
                {
                    childScope.BuildAssignerControl(RangeMax, "RangeMax");
                }
            }
        }

        readonly bool hasRangeMin;
        readonly bool hasRangeMax;
    }
}
