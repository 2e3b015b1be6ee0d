namespace PRIRORA.ViewModel.LayerManager
{
    using System.Collections.Generic;
    using PRIRORA.NetworkTypes;

    /// <summary>
    /// Helper class for the layer manager view model types.
    /// </summary>
    public static class LayerManagerUtils
    {
        #region Enums
        /// <summary>
        /// Enumeration of collection type names.
        /// </summary>
        public enum CollectionType
        {
            /// <summary>
            /// The collection allows layer based selection:.
            /// </summary>
            Layer,

            /// <summary>
            /// The collection allows bank based selection:.
            /// </summary>
            Bank
        }

        /// <summary>
        /// Enumeration of the sections of the layers view.
        /// </summary>
        public enum SectionName
        {
            /// <summary>
            /// Source tile for deployment.
            /// </summary>
            Source,

            /// <summary>
            /// Destination tile for deployment.
            /// </summary>
            Destination
        }
        #endregion

        #region  Fields
        /// <summary>
        /// Maps the collection type to it's assigner regularity value.
        /// </summary>
        public static Dictionary<CollectionType, AssignerRegularity> CollectionRegularityByType = new Dictionary<CollectionType, AssignerRegularity>
                                                                                                      {
                                                                                                          { CollectionType.Layer, AssignerRegularity.Layer },
                                                                                                          { CollectionType.Bank, AssignerRegularity.Bank }
                                                                                                      };
        #endregion
    }
}
