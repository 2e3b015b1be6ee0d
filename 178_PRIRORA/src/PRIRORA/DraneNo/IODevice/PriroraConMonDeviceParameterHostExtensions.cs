using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using System.Collections.Generic;

namespace PRIRORA.DraneNo.IODevice
{
	/// <summary>
	/// IDP 148331 - Extensions in support of managing <see cref="DeviceParameter"/>s
	/// via ConMon.
	/// </summary>
	public static class PriroraConMonDeviceParameterHostExtensions
	{
		#region Business Logic

		/// <summary>
		/// IDP 148331 - <see cref="IHostsDeviceParameters"/> extension to build PRIRORA ConMon messaging
		/// parameter instances.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="parameterId"></param>
		/// <param name="parameter"></param>
		/// <param name="versionHistory"></param>
		/// <param name="numberOffset">
		/// Used when the Hosted device has an OwnershipId value that is greater than 1; this is
		/// the case with channels on virtual cards.
		/// </param>
		/// <returns></returns>
		public static PriroraConMonDeviceParameter BuildPriroraConMonParameter(
			this IHostsDeviceParameters host,
			ParameterId parameterId,
			DeviceParameter parameter,
			VersionedActionHistory versionHistory,
			uint numberOffset = 0)
		{
			// A single parameter is wrapped in a one-element array so both overloads build the
			// same identifier.
			return BuildPriroraConMonParameter(host, parameterId, new[] {parameter}, versionHistory, numberOffset);
		}

		/// <summary>
		/// IDP 148331 - <see cref="IHostsDeviceParameters"/> extension to build PRIRORA ConMon messaging
		/// parameter instances.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="parameterId"></param>
		/// <param name="parameters"></param>
		/// <param name="versionHistory"></param>
		/// <param name="numberOffset">
		/// Used when the Hosted device has an OwnershipId value that is greater than 1; this is
		/// the case with channels on virtual cards.
		/// </param>
		/// <returns></returns>
		public static PriroraConMonDeviceParameter BuildPriroraConMonParameter(
			this IHostsDeviceParameters host,
			ParameterId parameterId,
			IEnumerable<DeviceParameter> parameters,
			VersionedActionHistory versionHistory,
			uint numberOffset = 0)
		{
			// The driver itself uses DomainId.Device; a channel uses its own ownership domain; any
			// other host gets null.
			DomainId? ownershipDomainId =
				host is DanteDeviceDriver
					? (DomainId?) DomainId.Device
					: (host as DanteDeviceIO)?.OwnershipDomainId;

			// Ownership id is the channel number plus the offset, e.g. channel 3 with offset 64
			// gives 67; a non-channel host starts from 0.
			var ownershipId = 
				(uint) ((host as DanteDeviceIO)?.Number ?? 0) + numberOffset;
			return new PriroraConMonDeviceParameter(
				ComponentId.Build(
									parameterId,
									ownershipId,				
									ownershipDomainId),
				parameters,
				versionHistory);
		}

		#endregion
	}
}
