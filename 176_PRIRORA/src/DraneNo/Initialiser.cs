/*
 * Starts the server's network side once network interface configuration is complete. The
 * constructor asks the Dante API to configure interfaces, subscribes to its completion event and
 * then tries to start straight away, so both paths lead to TryStart. Start runs the environment's
 * setup steps in a fixed order, and the isStarted flag stops them from running twice. Browsing
 * starts only when interfaces will configure, and Stop undoes Start's steps in reverse order.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DraneNo
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class Initialiser : IServerBootstrapComponent
    {
        private readonly DraneNoEnvironment environment;
        /// <summary>
        /// Set by Start and cleared at the end of Stop, so a later Start runs the setup again.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Serialises TryStart calls from the constructor and from the completion handler.
        /// </summary>
        private readonly object syncLock = new object();

        [ImportingConstructor]
        private Initialiser(
            [Import] 
            DraneNoEnvironment environment)
        {
            TraceConstruction();
            this.environment = environment;
            DanteAPI.NetworkInterfaceManager.ConfigureNetworkInterfaces();
            // Configuration may already be complete before this subscription exists, so the event
            // alone could be missed; the direct TryStart call below checks the completion flag to
            // cover that case.
            DanteAPI.NetworkInterfaceManager.NetworkInterfaceConfigurationCompleted += OnNetworkInterfaceConfigurationCompleted;
            TryStart();
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            "DraneNo.Construction.Initialiser",
            SourceLevels.Information);

        public void TraceConstruction() => this.TraceConstructionExtension();

        private void TryStart()
        {
            lock (syncLock)
            {
                // Until configuration is complete, this does nothing; the completion event calls
                // it again.
                if (!DanteAPI.NetworkInterfaceManager.NetworkInterfaceConfigurationIsComplete) return;
                // Start runs even when interfaces will not configure; only browsing is skipped in
                // that case.
                Start();
                if (DanteAPI.NetworkInterfaceManager.WillNotConfigureNetworkInterfaces)
                {
                    traceSource.TraceInformation("Network interfaces will not configure, so not starting browsing.");
                    
                    return;
                }
                environment.StartBrowsing();
            }
        }

        private void Shutdown()
        {
            environment.StopBrowsing();
            Stop();
        }

        private void Start()
        {
            if (isStarted) return;
            
            isStarted = true;

            // The environment is set up before devices, connection monitoring starts next, and
            // browser events are subscribed last.
            environment.Initialise();
            environment.InitialiseDevices();
            environment.StartConMon();
            environment.SubscribeBrowserEvents();
        }

        private void Stop()
        {
            // Browser events are unsubscribed first, the reverse of Start.
            environment.UnsubscribeBrowserEvents();
            environment.StopConMon();

            environment.TerminateDevices();
            environment.Terminate();
            
            isStarted = false;
        }

        private void OnNetworkInterfaceConfigurationCompleted(object sender, EventArgs e)
        {
            TryStart();
        }
    }
}
