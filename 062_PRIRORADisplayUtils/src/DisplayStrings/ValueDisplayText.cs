/*
 * Holds a value's display text along with settable unit strings. ToString joins Value and
 * UnitsSuffix, putting one space between them when SeparateUnitsWithSpace is set.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class ValueDisplayText
    {
        private bool _SeparateUnitsWithSpace;
        private readonly string _Value;
        private string _Units;
        /// <summary>
        /// UnitsSuffix starts empty, so with no suffix set ToString gives just the Value. With
        /// spacing on, it gives the Value plus a trailing space.
        /// </summary>
        private string _UnitsSuffix = string.Empty;

        public ValueDisplayText(string value)
        {
            _Value = value;
        }

        public string Value
        {
            get { return _Value; }
        }

        public string Units
        {
            get { return _Units; }
            set { _Units = value; }
        }

        public string UnitsSuffix
        {
            get { return _UnitsSuffix; }
            set { _UnitsSuffix = value; }
        }

        public bool SeparateUnitsWithSpace
        {
            get { return _SeparateUnitsWithSpace; }
            set { _SeparateUnitsWithSpace = value; }
        }

        public override string ToString()
        {
            if (_SeparateUnitsWithSpace)
            {
                // For example, "-3.0" with suffix "dB" gives "-3.0 dB".
                return Value + " " + UnitsSuffix;
            }
            else
            {
                return Value + UnitsSuffix;
            }
        }
    }
}
