/*
 * Base for device parameters whose native value is read from a parameter bit field at a fixed
 * index within its host. The bit field goes to the base constructor and is also kept locally.
 * GetCurrentNativeValue reads through the local reference. Disposing clears that reference before
 * base disposal, so later reads return false.
 */
namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// A device parameter whose native value is held in a parameter bit field.
    /// </summary>
    public abstract class BitFieldDeviceParameter<T> : DeviceParameter<T>
    {
        private readonly string m_name;

        private readonly ushort m_indexInHost;

        private IParameterBitField m_bitField;

        protected BitFieldDeviceParameter(IParameterBitField bitField, ushort indexInHost, string name) : base(bitField)
        {
            BitField = bitField;
            m_indexInHost = indexInHost;
            m_name = name;
        }

        protected IParameterBitField BitField
        {
            get { return m_bitField; }
            private set
            {
                m_bitField = value;
            }
        }

        public override string Name => m_name;

        protected ushort IndexInHost => m_indexInHost;

        public override bool GetCurrentNativeValue(out ushort nativeValue)
        {
            // nativeValue is zeroed first, so callers still get 0 when false is returned after the
            // bit field has been cleared.
            nativeValue = 0;

            var bitField = BitField;
            if (null != bitField)
            {
                return bitField.GetParameterValue((ushort)m_indexInHost, out nativeValue);
            }

            return false;
        }

        /// <summary>
        /// Build a string representation of the parameter useful for diagnostics
        /// </summary>
        public override string ToString()
        {
            // For host "X", index 3, name "Gain" and formatted value "5", this yields
            // X.Parameter[3]["Gain"][5].
            return string.Format("{0}.Parameter[{1}][\"{2}\"][{3}]", Host, IndexInHost, Name, FormattedValue);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The bit field reference is cleared only on explicit disposal, and the finally
                // block makes sure base disposal runs even if that step throws.
                if (disposing)
                {
                    BitField = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
