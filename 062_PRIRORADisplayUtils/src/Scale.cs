/*
 * Holds a string value, and both the constructor and the setter turn null into an empty string.
 */
namespace PRIRORA.DisplayUtils
{
    public class Scale
    {
        private string _value = "";
        public Scale()
        {
        }

        public Scale(string value)
        {
            _value = value ?? "";
        }

        public string Value
        {
            get { return _value; }
            set { _value = value ?? ""; }
        }
    }
}
