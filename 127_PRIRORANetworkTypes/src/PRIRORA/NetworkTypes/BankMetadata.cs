using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One bank of a layer: the paths of its strips, name and colour (the graphics assigner, 092).
    /// </summary>
    [DataContract]
    public class BankMetadata
    {
        [DataMember]
        public string BankName { get; set; }

        /// <summary>The bank's place among the layer's banks.</summary>
        [DataMember]
        public int BankRegular { get; set; }

        [DataMember]
        public LedColourType BankColour { get; set; }

        /// <summary>True for the bank that is on the tile.</summary>
        [DataMember]
        public bool BankOnTile { get; set; }

        /// <summary>The path of each strip; an unused strip holds RegularAndRegularity.Empty.</summary>
        [DataMember]
        public List<RegularAndRegularity> Regulars { get; set; }

        /// <summary>True when no strip holds a path.</summary>
        public bool IsEmpty
        {
            get { return Regulars == null || Regulars.All(path => path.Equals(RegularAndRegularity.Empty)); }
        }

        /// <summary>No name, the given colour, off the tile and every strip empty (as many strips as before).</summary>
        internal void ResetUserEditableData(LedColourType bankColour)
        {
            BankName = string.Empty;
            BankColour = bankColour;
            BankOnTile = false;
            if (Regulars != null)
            {
                Regulars = Enumerable.Repeat(RegularAndRegularity.Empty, Regulars.Count).ToList();
            }
        }
    }
}
