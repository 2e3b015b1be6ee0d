/*
 * Classification types that identify the receivers by manufacturer and model. The abstract base
 * fixes the manufacturer id for every subclass, and the ULXD4D class adds its name, one model id
 * and a default device name.
 */
using System.Collections;
using System.Collections.Generic;

using DanteFacade;

using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    public abstract class RenveliaWirelessDeviceClassification
        : DanteDeviceClassification
    {
        protected RenveliaWirelessDeviceClassification( string name )
            : base( name )
        { }

        /// <summary>
        /// One static value shared by all subclasses.
        /// </summary>
        private static readonly string manufacturerId = "Renvelia";

        public override string ManufacturerId
        {
            get { return manufacturerId; }
        }
    }

    public sealed class ULXD4D_DeviceClassification
        : RenveliaWirelessDeviceClassification
    {
        public ULXD4D_DeviceClassification()
            : base( "ULXD4D" )
        { }

        private static readonly Id64 modelId = new Id64( new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 } );
        /// <summary>
        /// Yields exactly one id, the static modelId above.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get { yield return modelId; }
        }

        public override string DefaultName
        {
            get { return "Renvelia-ULXD4D"; }
        }
    }
}
