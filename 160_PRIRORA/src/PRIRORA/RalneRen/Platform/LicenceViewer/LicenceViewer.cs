namespace PRIRORA.RalneRen.Platform.LicenceViewer
{
    using NetworkTypes;
    using AssignerLib.FunctionViewer;
    using NetworkTypes.LicenceManagerArgs;

    /// <summary>
    /// This merely acts as a wrapper around the base function viewer
    /// to allow non-Solsa products to use it too
    /// </summary>
    public class LicenceViewer: FunctionViewerControl
	{
		/// <summary>
		/// Binds the viewer to the "LicensedFeatures" server-side function, starting with an empty
		/// licensed-features value.
		/// </summary>
		public LicenceViewer()
			:
            base
                (
                new NetworkFunctionId
                    (
				    "LicensedFeatures",
                    AssignerRegularity.Instance,
                    0,
                    0,
                    AssignerFunctionLocation.ServerPc
                    ),
				new LicensedFeaturesValueEventArgs()
                )
		{ }

        public LicensedFeaturesValueEventArgs GetLicensedFeatures()
        {
            // Reads under the base class's data lock so the value is not read while it is being
            // replaced.
            lock (m_dataLock)
            {
			    // Gives null if the current value is not licensed-features data.
			    return this.Value as LicensedFeaturesValueEventArgs;
            }
		}
    }
}
