/*
 * Leaves the contract version and IsComposed abstract for subclasses. ComponentsById and the
 * explicit GetComponent throw NotSupportedException, so component lookups through this base fail.
 */
using System;
using DanteFacade;
using PRIRORA.WelveZo.Implementation;
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Device
{
	internal abstract class PackageServicePaneEditor : ILooksUpComponents
	{
		public abstract Version? ValidatedDeviceContractVersion { get; }
		public Dictionary<ComponentId, PriroraConMonDeviceComponent> ComponentsById
		{
			get
			{
				throw new NotSupportedException();
			}			
		}

		public abstract bool IsComposed { get; }
		PriroraConMonDeviceComponent ILooksUpComponents.GetComponent(ComponentId componentId)
		{
			throw new NotSupportedException();
		}
	}
}
