/*
 * Links ownership macro parameters to a stage box's ownable I/O within one ownership domain, which
 * is DomainId.MaximumId by default.
 */
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace DanteStageBox.Driver
{
	internal static class OwnershipExtensions
	{
		/// <summary>
		/// Gets and registers all the <see cref="IOwnershipContext"/> on <paramref name="device"/>
		/// with the specified <paramref name="macroParameters"/>.
		/// </summary>
		public static void RegisterOwnershipContexts(this ActivatorEventArgsPaneEditor device, OwnershipMacroDeviceParameter[] macroParameters, DomainId domainId =
			DomainId.MaximumId)
		{
			// Only ownable I/O in the requested domain contributes a context. The array is built
			// once and the same set is registered with every macro parameter, so an empty
			// parameter array registers nothing.
			var contexts = device.DanteDeviceIO.Where(deviceIO => deviceIO.OwnershipDomainId ==
			                                                                             domainId)
				.OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();

			foreach (var macroParameter in macroParameters)
			{
				macroParameter.RegisterOwnershipContexts(contexts);
			}
		}
	}
}
