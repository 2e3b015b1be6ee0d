/*
 * Converts between a fader or knob control position and a gain in dB by piecewise-linear
 * interpolation through a table of marks. The static constructor picks a dB table and a matching
 * raw-position table for the current product family and derives the shared bounds. Each instance
 * rescales the raw positions into its own control range in the constructor. UseMe decides which
 * prepare events this law accepts. ControlToFunction and FunctionToControl then look values up in
 * one table and interpolate into the other.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Laws
{
    using System;
    using Options;

    // Law used to convert between control positions and function values for rendering (in UI) and state setting (in state trackers)

    public class FaderGainLaw : ILaw
    {
        /// <summary>
        /// Gain in dB at each knob mark, in ascending order. Entry i pairs with _gainPositions[i],
        /// and Array.BinarySearch needs both arrays ascending.
        /// </summary>
        private static readonly double[] _functionValues;
        /// <summary>
        /// Raw position of the lowest mark. A control below that mark's rescaled value reads as
        /// MinThresholdGain, not as the first table value.
        /// </summary>
        private static readonly double _thresholdMinValue;
        private static readonly double _removeGainRange;
        /// <summary>
        /// Raw control positions of the marks. They are 12-bit for one set of families and 16-bit
        /// for another, and get rescaled per instance into _gainControlValues.
        /// </summary>
        private static readonly double[] _gainPositions;
        private static readonly int _gainPositionsLen;
        private const int GainPositionsMinIndex = 0;
        private static readonly int _gainPositionsMaxIndex;
        /// <summary>
        /// Function value for the bottom of travel. UseMe requires TravelMin to equal it exactly,
        /// and ControlToFunction returns it below the first mark.
        /// </summary>
        private const double MinThresholdGain = -10000;
        /// <summary>
        /// Last dB value, which is 10 or 12 depending on family. It is both the top result of
        /// ControlToFunction and the TravelMax that UseMe demands.
        /// </summary>
        private static readonly double _maxThresholdGain;
        /// <summary>
        /// First dB value, -85 in every branch. FunctionToControl treats anything lower, such as
        /// -10000, as the bottom of the control range.
        /// </summary>
        private static readonly double _minThresholdGain;

        /// <summary>
        /// Zero in every branch, so raw positions are measured from raw zero.
        /// </summary>
        private static readonly double _minControlPosition;

        static FaderGainLaw()
        {
            // The flags are tested in this order, so the first true one picks the tables.
            if ( Options.IsLiveFamily || Options.IsBroadcastFamily || Options.IsDanteControllerFamily )
            {
                // These are values from the SOAR door knob 1-10 graphic..
                _functionValues = new double[]
                {
                    -85,
                    -50,
                    -40,
                    -30,
                    -20,
                    -10,
                    -5,
                    0,
                    5,
                    10
                };

                // ..and these are the 12-bit (4095 max) values associated with the door knob settings above.
                _thresholdMinValue = 20;
                _minControlPosition = 0;
                _gainPositions = new double[]
                {
                    _thresholdMinValue,
                    414,
                    838,
                    1303,
                    1816,
                    2368,
                    2802,
                    3241,
                    3674,
                    4095
                };
            }
            else if ( Options.IsControlRoomCoreFamily )
            {
                // These are values from the SOAR door knob 1-10 graphic..
                _functionValues = new double[]
                {
                    -85,
                    -60,
                    -40,
                    -30,
                    -20,
                    -10,
                    -5,
                    0,
                    6,
                    12
                };

                // ..and these are the 16-bit (32767 max) values associated with the door knob settings above.
                _thresholdMinValue = 80;
                _minControlPosition = 0;
                _gainPositions = new double[]
                {
                    1154 + _thresholdMinValue, // Max value on the input scaling knobs.
                    3849,
                    7334,
                    11060,
                    14863,
                    19605,
                    23060,
                    26458,
                    29885,
                    32767
                };
            }
            else
            {
                // Fallback two-point tables. If execution continues past the assert, they give a
                // straight line from -85 dB at raw 20 to 10 dB at raw 4095.
                PriroraAssert.Fail( "No FaderGainLaw specified for this product family" );
                _functionValues = new double[]
                {
                    -85,
                    10
                };
                _thresholdMinValue = 20;
                _minControlPosition = 0;
                _gainPositions = new double[]
                {
                    _thresholdMinValue,
                    4095
                };
            }

            // Both tables are indexed with the same i everywhere below, so their lengths must
            // match.
            PriroraAssert.Assert( _functionValues.Length == _gainPositions.Length );
            _gainPositionsLen = _functionValues.Length;
            _gainPositionsMaxIndex = _gainPositionsLen - 1;
            // Full raw span used as the scale divisor. It is 4095 - 0 for the 12-bit tables and
            // 32767 - 0 for the 16-bit ones.
            _removeGainRange = _gainPositions[_gainPositionsMaxIndex] - _minControlPosition;
            _maxThresholdGain = _functionValues[_gainPositionsMaxIndex];
            _minThresholdGain = _functionValues[0];
        }

        /// <summary>
        /// The marks expressed in this instance's control units. This field initializer can use
        /// _gainPositionsLen because the static constructor has already run.
        /// </summary>
        private readonly double[] _gainControlValues = new double[_gainPositionsLen];
        private readonly double _minDisplayedGain;
        private readonly double _maxDisplayedGain;

        public FaderGainLaw( RealPrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition )
        {
            if ( !UseMe( prepareEventArgs ) )
            {
                throw new ArgumentException( "Function's prepareEventArgs incompatible with FaderGainLaw" );
            }

            _minDisplayedGain = minControlPosition;
            _maxDisplayedGain = maxControlPosition;

            // Example with the 12-bit tables, max 100 and min 0: scale = 100 / 4095. Raw 3241, the
            // 0 dB mark, becomes about 79.15, and raw 20 becomes about 0.49.
            var scale = ( _maxDisplayedGain - _minDisplayedGain ) / _removeGainRange;

            for ( var i = 0; i < _gainPositionsLen; i++ )
            {
                _gainControlValues[i] = ( _gainPositions[i] - _minControlPosition ) * scale + _minDisplayedGain;
            }
        }

        public static bool UseMe( PrepareEventArgs prepareEventArgs )
        {
            var rpea = prepareEventArgs as RealPrepareEventArgs;

            // Exact double comparisons. The event's TravelMin must be exactly -10000 and its
            // TravelMax exactly the family's top dB value.
            return rpea != null
                   && rpea.DisplayAs == DisplayAs.DbGain
                   && rpea.TravelMin == MinThresholdGain
                   && rpea.TravelMax == _maxThresholdGain;
        }

        bool ILaw.UseMe( PrepareEventArgs prepareEventArgs )
        {
            return UseMe( prepareEventArgs );
        }

        #region Conversions

        // Returns a linear conversion of a value in a range to an equivalent value in another range..

        static double LinearConversion( double v, double rangeMin, double rangeMax, double newRangeMin, double newRangeMax )
        {
            return newRangeMin + ( ( v - rangeMin ) / ( rangeMax - rangeMin ) ) * ( newRangeMax - newRangeMin );
        }

        // Performs a lookup and linear conversion of a value in the lookup range to an equivalent value in that of the lookup table.

        static double LinearSearchAndConversion( double v, double[] lut, double[] axis )
        {
            double r;

            // Returns the index of an exact match, or the bitwise complement of the insertion
            // index when there is no match. Both cases are handled below.
            var i = Array.BinarySearch( lut, v );

            if ( i < 0 )
            {
                i = ~i;

                // Insertion index 0 means v lies below the first entry, so the result clamps to
                // the first axis value.
                if ( i <= 0 )
                {
                    r = axis[GainPositionsMinIndex];
                }
                else if ( i > _gainPositionsMaxIndex )
                {
                    r = axis[_gainPositionsMaxIndex];
                }
                else
                {
                    // Example: v = -35 dB in the 12-bit table has insertion index 3, between -40
                    // and -30. With a 0 to 100 range it lands halfway between 20.46 and 31.82, at
                    // about 26.14.
                    r = LinearConversion( v, lut[i - 1], lut[i], axis[i - 1], axis[i] );
                }
            }
            else
            {
                r = axis[i];
            }

            return r;
        }

        public double ControlToFunction( double controlPosition )
        {
            double r;

            // Two cases give the off value. One is a position below the lowest mark, such as 0.3
            // when that mark sits at 0.49. The other is exactly the range minimum, even where that
            // minimum is not below the lowest mark.
            if ( controlPosition < _gainControlValues[GainPositionsMinIndex] || controlPosition == _minDisplayedGain )
            {
                r = MinThresholdGain;
            }
            else if ( controlPosition >= _maxDisplayedGain )
            {
                // At or past the top of the range, the result is the top dB value with no
                // interpolation.
                r = _maxThresholdGain;
            }
            else
            {
                r = LinearSearchAndConversion( controlPosition, _gainControlValues, _functionValues );
            }

            return r;
        }

        public double FunctionToControl( double functionValue )
        {
            double r;

            // Values below -85, such as the -10000 off value, map to the range minimum. Values
            // above the top mark are clamped by the lookup to the last control value.
            if ( functionValue < _minThresholdGain )
            {
                r = _minDisplayedGain;
            }
            else
            {
                r = LinearSearchAndConversion( functionValue, _functionValues, _gainControlValues );
            }

            return r;
        }

        #endregion
    }
}
