using Routing.NetworkClient;

namespace PRIRORA.Routing.NetworkClient
{
    /// <summary>
    /// Creates the auto-routing functions and passes routing configuration changes on to them.
    /// </summary>
    public sealed class AutoRoutingProvider
    {
        private readonly AutoRoutingTriggerSwitchAssignerFunction autoRoutingFunction;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionsNameStem">Stem of the function IDs</param>
        public AutoRoutingProvider(string functionsNameStem)
        {
            // The trigger function and the config function share the stem, so a stem "Panel1"
            // gives the IDs "Panel1.AutoRoute" and "Panel1.AutoRoutingContext".
            this.autoRoutingFunction = new AutoRoutingTriggerSwitchAssignerFunction(functionsNameStem + ".AutoRoute");
            var configFunction = new RoutingConfigAssignerFunction(functionsNameStem + ".AutoRoutingContext");
            // The config function is held only through this subscription; each new subject
            // selection is forwarded to the trigger function.
            configFunction.RoutingConfigChanged += this.OnRoutingConfigChanged;
        }

        private void OnRoutingConfigChanged(object sender, RoutingConfigValueEventArgs e)
        {
            this.autoRoutingFunction.ProcessInputSubjects(e.Subjects);
        }
    }
}
