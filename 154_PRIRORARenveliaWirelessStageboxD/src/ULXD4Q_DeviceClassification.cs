/*
 * Classification for the ULXD4Q model: it inherits the manufacturer id and supplies the name, a
 * single model id and the default device name.
 */
using System.Collections;
using System.Collections.Generic;

using DanteFacade;

using PRIRORA.IODevice;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    public sealed class ULXD4Q_DeviceClassification
        : RenveliaWirelessDeviceClassification
    {
        public ULXD4Q_DeviceClassification()
            : base( "ULXD4Q" )
        { }

        private static readonly Id64 modelId = new Id64( new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x03 } );
        /// <summary>
        /// Yields only the one static modelId.
        /// </summary>
        public override IEnumerable<Id64> ModelIds
        {
            get { yield return modelId; }
        }

        public override string DefaultName
        {
            get { return "Renvelia-ULXD4Q"; }
        }
    }
}
