namespace PRIRORA.AudioEngineLib
{
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// MeterID provides a way of viewing a meter uniquely on a shared meter display over the network into a DSP box. A list of these is
    /// held within MeteredProcessBlock and is used to identify what meters the block has. 
    /// </summary>
    public partial class MeterID
    {
        #region Fields
        /// <summary>
        /// Public fields, so code can change them even though the properties are read-only.
        /// </summary>
        public int m_meterType;
        public int m_meterNum;
        #endregion

        #region Contructors
        public MeterID(int meterType, int meterNum)
        {
            m_meterType = meterType;
            m_meterNum = meterNum;
        }
		#endregion

        public int MeterType
        {
            get
            {
                return m_meterType;
            }
        }

        public int MeterNum
        {
            get
            {
                return m_meterNum;
            }
        }
	}
}
