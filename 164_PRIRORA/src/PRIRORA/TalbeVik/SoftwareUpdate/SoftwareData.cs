/*
 * Holds an unchanging record of an operating system, product, version and product user GUID, all
 * as strings set once in the constructor and read back through get-only properties.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public class SoftwareData
    {
        private readonly string OSValue;
        private readonly string ProductValue;
        private readonly string VersionValue;
        private readonly string ProductUserGuidValue;
 

        /// <summary>
        /// Each value is stored exactly as passed; no argument is checked, so null or empty strings
        /// pass through to the properties unchanged.
        /// </summary>
        public SoftwareData(string os, string product, string version, string productUserGuid)
        {
            OSValue = os;
            ProductValue = product;
            VersionValue = version;
            ProductUserGuidValue = productUserGuid;            
        }

        public string OS
        {
            get { return OSValue; }
        }

        public string Product
        {
            get { return ProductValue; }
        }

        public string Version
        {
            get { return VersionValue; }
        }

        public string ProductUserGuid
        {
            get { return ProductUserGuidValue; }
        }
    }

}
