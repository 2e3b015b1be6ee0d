/*
 * Bootstrap component exported for composition that, once network interface configuration is
 * complete, registers with the environment for hardware changes and then calls EditXmlFile. The
 * constructor starts configuration, subscribes to its completion event and tries to start at once.
 * TryStart therefore runs from both the constructor and the event handler, and a lock serialises
 * those runs. Stop disposes the template and undoes the registration, clearing the flag so a later
 * start can register again.
 */
namespace DraneNo
{
	using System;
	using System.ComponentModel.Composition;
	using PRIRORA.DanteDotNet.DanteAPI;
	using PRIRORA.Severity;
	using PRIRORA.DraneNo;
	using PRIRORA.UtilsLib.Platform.Composition;

	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class LineStreamPluginEventArgs : IServerBootstrapComponent
	{
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DraneNo.Construction.Initialiser", System.Diagnostics.SourceLevels.Information);

		public void TraceConstruction()
		{
			(this as IServerBootstrapComponent).TraceConstructionExtension();
		}
		
		private readonly DraneNoEnvironment environment;

		private bool isRegisteredForHardwareChanges;
		
		private readonly object lockObject = new object();

		[ImportingConstructor]
		private LineStreamPluginEventArgs([Import] DraneNoEnvironment environment)
		{
			TraceConstruction();
			
			this.environment = environment;

			NetworkInterfaceManager.ConfigureNetworkInterfaces();
			
			// Subscribing and then calling TryStart covers configuration that finished before the
			// handler was attached as well as configuration that finishes later.
			NetworkInterfaceManager.NetworkInterfaceConfigurationCompleted += OnNetworkInterfaceConfigurationCompleted;
			
			TryStart();
		}
		
		private void TryStart()
		{
			lock (lockObject)
			{
				// Before configuration completes, nothing is registered and the completion event
				// retries later.
				if (!NetworkInterfaceManager.NetworkInterfaceConfigurationIsComplete)
				{
					return;
				}

				RegisterForHardwareChanges();

				// Registration for hardware changes still happens when interfaces will not be
				// configured; only EditXmlFile is skipped.
				if (NetworkInterfaceManager.WillNotConfigureNetworkInterfaces)
				{
					TraceSource.TraceInformation("Network interfaces will not configure, so not starting browsing.");

					return;
				}

				environment.EditXmlFile();
			}
		}

		private void Stop()
		{
			environment.DisposeTemplate();

			UnregisterFromHardwareChanges();
		}

		private void RegisterForHardwareChanges()
		{
			// The flag keeps repeated starts from registering the same four environment calls
			// twice.
			if (isRegisteredForHardwareChanges)
			{
				return;
			}

			isRegisteredForHardwareChanges = true;

			environment.TestNode();
			environment.CopyOptions();
			environment.ExitEmulator();
			environment.ChangeAssistant();
		}
		
		private void UnregisterFromHardwareChanges()
		{
			environment.EnableDatabase();
			environment.DeployView();

			environment.DisposeSymbol();
			environment.UpdateReference();

			// The flag is cleared only after all four environment calls return.
			isRegisteredForHardwareChanges = false;
		}

		private void OnNetworkInterfaceConfigurationCompleted(object sender, EventArgs e)
		{
			TryStart();
		}
	}
}
