using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Where a layer comes from (the graphics assigner's layer manager, 092): the operator's own (Source, the user
    /// layers, also named User), the factory (System) layers, a query's result, or monitoring.
    /// </summary>
    public enum LayerType
    {
        Source,
        System,
        Query,
        Monitor,
        User = Source,
    }

    /// <summary>
    /// One layer of a tile: its banks of paths, name and colour. Saved with the project and sent to the screens
    /// (the graphics assigner, 092).
    /// </summary>
    [DataContract]
    public class LayerMetadata
    {
        /// <summary>The layer's unique id, such as "USER 4097 1" (kind, tile id and layer regular).</summary>
        [DataMember]
        public string LayerId { get; set; }

        [DataMember]
        public string LayerName { get; set; }

        /// <summary>The layer's place among the tile's layers.</summary>
        [DataMember]
        public int LayerRegular { get; set; }

        [DataMember]
        public LayerType LayerType { get; set; }

        [DataMember]
        public LedColourType LayerColour { get; set; }

        /// <summary>The tile the layer belongs to.</summary>
        [DataMember]
        public int TileId { get; set; }

        [DataMember]
        public List<BankMetadata> Banks { get; set; }

        /// <summary>True when no bank holds a path.</summary>
        public bool IsEmpty
        {
            get { return Banks == null || Banks.All(bank => bank.IsEmpty); }
        }

        /// <summary>True when one of the layer's banks is the one on the tile.</summary>
        public bool LayerOnTile
        {
            get { return Banks != null && Banks.Any(bank => bank.BankOnTile); }
        }

        /// <summary>
        /// Takes the operator's edits from another layer: the layer's name and colour and, bank by bank (matched by
        /// bank regular), the bank's name, colour, paths and on-tile mark. A bank that the other layer lacks is
        /// reset, with the given bank colour. The layer's id, tile, regular and type are kept.
        /// </summary>
        public void CopyUserEditableData(LayerMetadata source, LedColourType bankColour)
        {
            LayerName = source.LayerName;
            LayerColour = source.LayerColour;
            if (Banks == null)
            {
                return;
            }
            foreach (BankMetadata bank in Banks)
            {
                BankMetadata sourceBank = source.Banks?.FirstOrDefault(other => other.BankRegular == bank.BankRegular);
                if (sourceBank != null)
                {
                    bank.BankName = sourceBank.BankName;
                    bank.BankColour = sourceBank.BankColour;
                    bank.BankOnTile = sourceBank.BankOnTile;
                    bank.Regulars = sourceBank.Regulars == null ? null : new List<RegularAndRegularity>(sourceBank.Regulars);
                }
                else
                {
                    bank.ResetUserEditableData(bankColour);
                }
            }
        }

        /// <summary>
        /// Clears the operator's edits: no name, the given layer colour, and every bank reset with the given bank
        /// colour.
        /// </summary>
        public void ResetUserEditableData(LedColourType layerColour, LedColourType bankColour)
        {
            LayerName = string.Empty;
            LayerColour = layerColour;
            if (Banks == null)
            {
                return;
            }
            foreach (BankMetadata bank in Banks)
            {
                bank.ResetUserEditableData(bankColour);
            }
        }
    }
}
