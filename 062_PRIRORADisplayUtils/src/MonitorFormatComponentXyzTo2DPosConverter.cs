using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Used to convert Monitor format component XYZ coordinates to 2D screen or canvas positions.
    /// </summary>
    public class MonitorFormatComponentXyzTo2DPosConverter
    {
        #region Private constants
        private const double _XAxisMin = -1.0;
        private const double _YAxisMin = 0.0;
        private const double _XAxisRange = 2.0;
        private const double _YAxisRange = 1.0;
        private const double _ZAxisRange = 1.0;
        private const double _DefaultZCollapseFactor = 0.0;
        #endregion Private constants

        #region Private readonly fields
        private readonly double _zCollapseXFactor;
        private readonly double _zCollapseYFactor;
        private readonly double _zCollapseXOffset;
        private readonly double _zCollapseYOffset;
        #endregion Private readonly fields

        #region Constructors
        /// <summary>
        /// When no offset is given, the collapsed image is centred. For example, a factor of 0.6
        /// gives an offset of 0.2, so the 0..1 range maps to 0.2..0.8 at full depth.
        /// </summary>
        public MonitorFormatComponentXyzTo2DPosConverter(double zCollapseXFactor, double zCollapseYFactor, double? zCollapseXOffset = null, double? zCollapseYOffset = null)
        {
            _zCollapseXFactor = zCollapseXFactor;
            _zCollapseYFactor = zCollapseYFactor;
            _zCollapseXOffset = zCollapseXOffset.GetValueOrDefault((1.0 - zCollapseXFactor) * 0.5);
            _zCollapseYOffset = zCollapseYOffset.GetValueOrDefault((1.0 - zCollapseYFactor) * 0.5);
        }
        #endregion Constructors

        #region Public static readonly fields
        /// <summary>
        /// Use this as a default.
        /// </summary>
        public static readonly double[] Default2DPosition = { 0.5, 0.5 };
        #endregion Public static readonly fields

        #region Public methods
        /// <summary>
        /// Maps X from -1..1 to 0..1 and Y from 0..1 to 0..1. Z scales the result by the collapse
        /// factors and offsets. For example, with a factor of 0.6 and default offset, x=1, y=0, z=1
        /// gives (0.8, 0.2).
        /// </summary>
        public double[] Get2DPosition(double x, double y, double z)
        {
            double width = (x - _XAxisMin) / _XAxisRange;
            double height = (y - _YAxisMin) / _YAxisRange;
            double depth = (z - _YAxisMin) / _ZAxisRange;
                
            // @note: Do some quick checks on the depth for performance.
            // Quick check to see if we are in the middle of the screen on the z axis, in which case we don't need to do all of the maths.
            if (depth.Equals(_DefaultZCollapseFactor))
                return new[] { width, height };

            var zCollapseXFactor = 1.0 + depth * (_zCollapseXFactor - 1.0);
            var zCollapseXOffset = depth * _zCollapseXOffset;
            var zCollapseYFactor = 1.0 + depth * (_zCollapseYFactor - 1.0);
            var zCollapseYOffset = depth * _zCollapseYOffset;
            return new[] { zCollapseXOffset + width * zCollapseXFactor, zCollapseYOffset + height * zCollapseYFactor };
        }
        #endregion Public methods
    }
}
