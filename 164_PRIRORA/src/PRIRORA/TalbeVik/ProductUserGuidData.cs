/*
 * Holds the product user GUID as an XML-serialized record with a format version. Create stamps the
 * current version, 1, alongside the given GUID.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public sealed class ProductUserGuidData : FileSerializableObject<ProductUserGuidData>
    {
        // ReSharper disable once InconsistentNaming
        private const UInt32 cCurrentVersion = 1;

        public UInt32 Version { get; set; }

        public string ProductUserGuid { get; set; }

        public static ProductUserGuidData Create(string productUserGuid) => new ProductUserGuidData
        {
            Version = cCurrentVersion,
            ProductUserGuid = productUserGuid,
        };
    }
}
