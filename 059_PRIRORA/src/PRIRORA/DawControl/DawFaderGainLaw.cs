/*
 * Converts between DAW fader positions and decibels by piecewise-linear interpolation over two
 * parallel tables. The tables are chosen once per DAW type in the constructor. Both directions use
 * InterpolateYForX with the tables swapped, and inputs outside the table range are clamped to the
 * end points. The tables must have equal length and ascend in the lookup direction for
 * FindFirstGreaterIndex to pick the right segment.
 */
using System;
using System.Collections.Generic;
using DawControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class DawFaderGainLaw
    {
        /// <summary>
        /// Positions paired index by index with dbArray.
        /// </summary>
        private readonly IReadOnlyList<double> dawFaderPosArray;
        private readonly IReadOnlyList<double> dbArray;


        public DawFaderGainLaw(DawType dawType)
        {
            // HUI-based DAWs share one table. MCU-based DAWs get a per-DAW table, with a generic
            // MCU table for any other MCU type.
            if (dawType.IsHuiProtocolBased())
            {
                HuiFaderLawTable.ResolveTreeNode(out this.dbArray, out this.dawFaderPosArray);
            }
            else if (dawType.IsMcuProtocolBased())
            {
                switch (dawType)
                {
                    case DawType.LogicPro:
                        McuFaderGainMap.GetPriroraToLogicProDecibelAndFaderPositionValues(out this.dbArray,
                            out this.dawFaderPosArray);
                        break;
                    case DawType.Nuendo:
                        McuFaderGainMap.GetPriroraToCubaseDecibelAndFaderPositionValues(out this.dbArray,
                            out this.dawFaderPosArray);
                        break;
                    case DawType.StudioOne:
                        McuFaderGainMap.GetPriroraToStudioOneDecibelAndFaderPositionValues(out this.dbArray,
                            out this.dawFaderPosArray);
                        break;
                    case DawType.Ableton:
                        McuFaderGainMap.GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out this.dbArray,
                            out this.dawFaderPosArray);
                        break;
                    default:
                        McuFaderGainMap.GetPriroraToGenericMcuDecibelAndFaderPositionValues(out this.dbArray,
                            out this.dawFaderPosArray);
                        break;
                }
            }
            else
            {
                // The fields are filled before the assertion, so they are set whether or not it
                // stops execution.
                HuiFaderLawTable.ResolveTreeNode(out this.dbArray, out this.dawFaderPosArray);
                PriroraAssert.Fail("No known fader law for DawType " + dawType.ToString());
            }
        }


        /// <summary>
        /// The integer position is widened to double. The clamped input is discarded.
        /// </summary>
        public double DawFaderPosToDb(int dawPos)
        {
            return InterpolateYForX(dawPos, dawFaderPosArray, this.dbArray, out double _);
        }


        public int DbToDawFaderPos(double dbs)
        {
            return DbToDawFaderPos(dbs, out double _);
        }


        /// <summary>
        /// Convert.ToInt32 rounds to nearest, with ties to even, so 512.5 becomes 512.
        /// dbsRestrictedToRange equals dbs when it is in range, and the nearest table end
        /// otherwise.
        /// </summary>
        public int DbToDawFaderPos(double dbs, out double dbsRestrictedToRange)
        {
            return Convert.ToInt32(InterpolateYForX(dbs, this.dbArray, this.dawFaderPosArray,
                out dbsRestrictedToRange));
        }


        private static double Interpolate(double x, double x1, double x2, double y1, double y2)
        {
            // Straight-line formula. With (0,0) and (10,100), x = 5 gives 50.
            return (y2 - y1) * (x - x1) / (x2 - x1) + y1;
        }


        // Performs basic linear 2d interpolation.
        // Scenario: Fader law maps dB to a DAW fader position.
        // We want to know what the DAW fader position should be for a given dB.
        // We know the points either side, then perform linear 2d interpolation 
        // to calculate fader position.
        private static double InterpolateYForX(double x, IReadOnlyList<double> xValues,
            IReadOnlyList<double> yValues, out double xRestrictedToRange)
        {
            // An index of 0 means x is below the first entry. An index equal to the count means x
            // is at or above the last entry. Both clamp.
            int index = FindFirstGreaterIndex(xValues, x);

            double y;
            if (index == 0)
            {
                y = yValues[0];
                xRestrictedToRange = xValues[0];
            }
            else if (index == yValues.Count)
            {
                y = yValues[yValues.Count - 1];
                xRestrictedToRange = xValues[xValues.Count - 1];
            }
            else
            {
                // For example, with x {-10, 0, 10}, y {0, 500, 1000} and x = 5: index 2 gives x1 =
                // 0, x2 = 10, y1 = 500, y2 = 1000, so the result is 750.
                double x1 = xValues[index - 1];
                double x2 = xValues[index];
                double y1 = yValues[index - 1];
                double y2 = yValues[index];

                y = Interpolate(x, x1, x2, y1, y2);
                xRestrictedToRange = x;
            }

            return y;
        }


        // Find the first value in arr that is greater than x and return its index. If x is greater than
        // all values in arr, return the count of arr.
        private static int FindFirstGreaterIndex(IReadOnlyList<double> arr, double x)
        {
            // A linear scan. Because the comparison is strict, an exact match moves past its
            // entry: x equal to the first value interpolates to y1, and x equal to the last value
            // clamps.
            for (var i = 0; i < arr.Count; i++)
            {
                var arrValue = arr[i];
                if (x < arrValue)
                    return i;
            }

            return arr.Count;
        }
    }
}
