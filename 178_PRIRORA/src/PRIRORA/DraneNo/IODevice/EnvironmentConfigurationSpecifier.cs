/*
 * Lazily created singleton that forwards environment flags to a single registered specifier. Every
 * flag reads false until one is registered.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
	public class EnvironmentConfigurationSpecifier : ISpecifiesEnvironmentConfiguration
	{
		#region Singleton 

		private EnvironmentConfigurationSpecifier()
		{
		}

		private static readonly Lazy<EnvironmentConfigurationSpecifier> instance =
			new Lazy<EnvironmentConfigurationSpecifier>(() => new EnvironmentConfigurationSpecifier());

		public static EnvironmentConfigurationSpecifier Instance
		{
			get { return instance.Value; }
		}

		#endregion

		#region Business Logic

		public void RegisterSpecifier(ISpecifiesEnvironmentConfiguration specifier)
		{
			// The assert expects a single registration. Flags read before registration return
			// false.
			PriroraAssert.Assert(registeredSpecifier == null, "Provider already set.");
			registeredSpecifier = specifier;
		}

		private ISpecifiesEnvironmentConfiguration registeredSpecifier;

		public bool MeteringIsEnabled
		{
			// The short-circuit stops a null specifier from being dereferenced, so with none
			// registered each flag is false.
			get { return registeredSpecifier != null && registeredSpecifier.MeteringIsEnabled; }
		}

		public bool HeavyweightController
		{
			get { return registeredSpecifier != null && registeredSpecifier.HeavyweightController; }
		}

		public bool BrowseForSdps
		{
			get { return registeredSpecifier != null && registeredSpecifier.BrowseForSdps; }
		}
		#endregion
	}
}
