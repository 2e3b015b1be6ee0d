/*
 * Identifies AD4Q devices by one fixed model id, passes "AD4Q" to the base classification, and
 * supplies the default device name.
 */
using System.Collections.Generic;
using DanteFacade;
using JetBrains.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
    public sealed class AD4Q_DeviceClassification : RenveliaWirelessDeviceClassification
    {
        private static readonly Id64 modelId = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0, 12 });

        public AD4Q_DeviceClassification()
            : base("AD4Q")
        {
        }

        [NotNull]
        public override IEnumerable<Id64> ModelIds
        {
            // The iterator yields the same static id each time, so the sequence always holds
            // exactly one element.
            get { yield return modelId; }
        }

        public override string DefaultName => "Renvelia-AD4Q";
    }
}
