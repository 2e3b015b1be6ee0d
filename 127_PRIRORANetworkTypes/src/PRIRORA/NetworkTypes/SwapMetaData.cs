using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A tile's swap: the bank (layer id and bank regular) it was on before and the bank it swaps to, and whether
    /// it is swapped now. Saved with the project (the graphics assigner's swap buttons, 092). A bank regular of -1
    /// and a null layer id mean no bank.
    /// </summary>
    [DataContract]
    public class SwapMetaData
    {
        public SwapMetaData()
        {
            ClearMetaData();
        }

        [DataMember]
        public bool IsSwapped { get; set; }

        [DataMember]
        public string OriginalLayerId { get; set; }

        [DataMember]
        public int OriginalBankRegular { get; set; }

        [DataMember]
        public string SwappedLayerId { get; set; }

        [DataMember]
        public int SwappedBankRegular { get; set; }

        /// <summary>No swap: not swapped and neither bank set.</summary>
        public void ClearMetaData()
        {
            IsSwapped = false;
            OriginalLayerId = null;
            OriginalBankRegular = -1;
            SwappedLayerId = null;
            SwappedBankRegular = -1;
        }

        /// <summary>Takes every value of another swap (one loaded with the project).</summary>
        public void SetMetadata(SwapMetaData other)
        {
            IsSwapped = other.IsSwapped;
            OriginalLayerId = other.OriginalLayerId;
            OriginalBankRegular = other.OriginalBankRegular;
            SwappedLayerId = other.SwappedLayerId;
            SwappedBankRegular = other.SwappedBankRegular;
        }
    }
}
