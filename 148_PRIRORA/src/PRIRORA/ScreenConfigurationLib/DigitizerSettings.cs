/*
 * Describes one configured touch digitizer and tests whether a detected device matches it. XML
 * deserialization fills the string and number properties, while VendorId and ProductId are derived
 * from the hex strings and marked XmlIgnore so they are never written back. Each IsValid method
 * treats an empty or zero configured value as matching anything, so an entry only constrains the
 * fields it sets.
 */
using System;
using System.Xml.Serialization;

using PRIRORA.NetworkTypes;

namespace PRIRORA.ScreenConfigurationLib
{
    public class DigitizerSettings
    {
        public DigitizerSettings()
        {
        }

        public ScreenID Id { get; set; }

        public string DigitizerProduct { get; set; }

        public string CollectionId { get; set; }

        public string TouchVendorId { get; set; }

        public string TouchProductId { get; set; }

        public ulong TouchPortNumber { get; set; }
        public string TouchLocation { get; set; }

        [XmlIgnore]
        public int VendorId
        {
            get
            {
                // Parses the text as hex with no prefix, so "04F3" gives 0x04F3 = 1267; null,
                // empty or non-hex text, including a leading 0x, makes TryParse fail and yields 0.
                return int.TryParse(TouchVendorId, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out int iView) ? (int)iView : 0;
            }
        }

        [XmlIgnore]
        public int ProductId
        {
            get
            {
                return int.TryParse(TouchProductId, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out int iView) ? (int)iView : 0;
            }
        }

        public void Show(string preamble)
        {
            Console.WriteLine(string.Format("{0}ScreenID \"{1}\"", preamble, this.Id));
            Console.WriteLine(preamble + "DigitizerProduct \"" + this.DigitizerProduct + "\"");
            Console.WriteLine(preamble + "CollectionId \"" + this.CollectionId + "\"");
            Console.WriteLine(preamble + "Digitizier vId " + this.TouchVendorId + ", pId \"" + this.TouchProductId + "\" ");
            Console.WriteLine(string.Format("{0}TouchPortNumber \"{1}\"", preamble, this.TouchPortNumber));
            Console.WriteLine(preamble + "TouchLocation \"" + this.TouchLocation + "\"");
            Console.WriteLine(string.Format("{0}ScreenID \"{1}\"", preamble, this.Id));
        }

        public override string ToString()
        {
            return $"id {Id}, vId {TouchVendorId}, pId {TouchProductId}, product '{DigitizerProduct}', TouchPortNumber {TouchPortNumber}, DigitizerLocation {TouchLocation}, Collection '{CollectionId}'";
        }

        public bool IsValidCollection(string devicePath)
        {
            // Case-insensitive substring test: a CollectionId of "col01" matches a path containing
            // "COL01", and an empty CollectionId matches every path.
            return string.IsNullOrEmpty(this.CollectionId) || devicePath.ToUpperInvariant().Contains(this.CollectionId.ToUpperInvariant());
        }

        public bool IsValidVendorAndProductId(int vendorId, int productId)
        {
            // If either id string is empty the pair cannot be checked and the device is accepted;
            // otherwise both parsed values must equal the detected ids, and text that fails to
            // parse compares as 0.
            if (string.IsNullOrEmpty(this.TouchVendorId) || string.IsNullOrEmpty(this.TouchProductId))
            {
                return true; // unable to validate.
            }

            return this.VendorId == vendorId && this.ProductId == productId;
        }

        public bool IsValidTouchPort(ulong touchPort)
        {
            if (this.TouchPortNumber == 0)
            {
                return true;
            }

            return touchPort == this.TouchPortNumber;
        }

        public bool IsValidTouchLocation(string touchPort)
        {
            if(string.IsNullOrEmpty(this.TouchLocation) )
            {
                return true; 
            }

            // Unlike IsValidCollection, this substring test is case-sensitive.
            return touchPort.Contains(this.TouchLocation);
        }
    }
}
