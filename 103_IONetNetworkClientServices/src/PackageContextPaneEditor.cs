/*
 * Exported as a server bootstrap component so that, when the composition container builds it, the
 * private importing constructor records a construction trace and then builds and opens the managed
 * service of every imported service descriptor, one after another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib.Platform.Composition;

namespace IONet.NetworkClientServices
{
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class PackageContextPaneEditor : IDisposable, IServerBootstrapComponent
	{
		[ImportingConstructor]
		private PackageContextPaneEditor(PluginResolverPaneEditor resolver,
			[ImportMany] IEnumerable<IDescribesService> serviceDescriptors)
		{
			TraceConstruction();

			foreach (IDescribesService descriptor in serviceDescriptors) descriptor.BuildAndOpenManagedService();
		}

		public void TraceConstruction()
		{
			this.TraceConstructionExtension();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
		}
	}
}
