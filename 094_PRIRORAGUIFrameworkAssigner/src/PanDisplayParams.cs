/*
 * Holds one set of pan-graph display values: width, height, X and Y offsets, and whether the X and
 * Y spreads are inverted. MiniPannerGraphView uses Width and Height as a rectangle's size, XOffset
 * and YOffset as its left and top margin, and XSpreadInverted to pick its colour. The class is a
 * plain mutable holder with no checks, so any double, including a negative value or NaN, is stored
 * as given.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    public class PanDisplayParams
    {
        private double _pixelWidth;
        private double _pixelHeight;
        private double _pixelXOffset;
        private double _pixelYOffset;

        private bool _widthInverted;
        private bool _heightInverted;

        public PanDisplayParams()
        {

        }

        /// <summary>
        /// Copies all six values, so the copy can be changed without affecting other; a null other
        /// throws NullReferenceException.
        /// </summary>
        public PanDisplayParams(PanDisplayParams other)
        {
            Width = other.Width;
            Height = other.Height;
            XOffset = other.XOffset;
            YOffset = other.YOffset;

            XSpreadInverted = other.XSpreadInverted;
            YSpreadInverted = other.YSpreadInverted;
        }

        public double Width
        {
            get
            {
                return _pixelWidth;
            }

            set
            {
                _pixelWidth = value;
            }
        }

        public double Height
        {
            get
            {
                return _pixelHeight;
            }

            set
            {
                _pixelHeight = value;
            }
        }

        public double XOffset
        {
            get
            {
                return _pixelXOffset;
            }
            set
            {
                _pixelXOffset = value;
            }
        }

        public double YOffset
        {
            get
            {
                return _pixelYOffset;
            }

            set
            {
                _pixelYOffset = value;
            }
        }

        public bool XSpreadInverted
        {
            get
            {
                return _widthInverted;
            }

            set
            {
                _widthInverted = value;
            }
        }

        public bool YSpreadInverted
        {
            get
            {
                return _heightInverted;
            }

            set
            {
                _heightInverted = value;
            }
        }
        
        /// <summary>
        /// Formats every value on one line, with Height printed before Width.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Height: {0} Weight: {1} xOffset: {2} yOffset: {3} XSpreadInverted: {4} YSpreadInverted: {5}",
                Height, Width, XOffset, YOffset, XSpreadInverted, YSpreadInverted);
        }
    }
}
