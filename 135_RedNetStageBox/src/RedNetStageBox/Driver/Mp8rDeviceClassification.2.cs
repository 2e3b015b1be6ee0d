namespace RedNetStageBox.Driver
{
#if TRACE
#endif
    using System.Collections.Generic;

    using PRIRORA.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.UtilsLib;
    using PRIRORA.DanteRedNetVendor.Device;
    using PRIRORA.DanteRedNetVendor.Implementation;
    using PRIRORA.DanteRedNetVendor.Implementation.Constants;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.IONet;
    using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;

    using DanteFacade;

    class Mp8rDeviceClassification : DanteDeviceClassification
    {
        #region Construction

        public Mp8rDeviceClassification() : base("MP8R")
        {
        }

        #endregion

        #region Member fields

        private static readonly string ManufacturerIdentifier = "Focusrit";
		private static readonly Id64 Model = new Id64(new byte[] {0, 0, 0, 0, 0, 0, 0, 18}); 

		#endregion

		public override string ManufacturerId => ManufacturerIdentifier;

		public override IEnumerable<Id64> ModelIds
		{
			get
			{
				yield return Model;
			}
		}

		public override string DefaultName => "MP8R";
	}
}
