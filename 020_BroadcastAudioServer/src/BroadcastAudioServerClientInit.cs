using System.Collections.Generic;
using System.Linq;

namespace BroadcastAudioServer
{
    using PRIRORA.AssignerLib;
    using PRIRORA.AssignerNetworked;
    using PRIRORA.NetworkTypes;
    using PRIRORA.ProjectLib;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// The client initialization class.
    /// </summary>
    public class BroadcastAudioServerClientInit : ClientInit
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="BroadcastAudioServerClientInit"/> class.
        /// </summary>
        public BroadcastAudioServerClientInit()
            : base(ComponentType.AudioServer, ClientLocation.WithinServerApp)
        {
        }

        /// <summary>
        /// Gets the load order list.
        /// </summary>
        public override System.Collections.Generic.List<string> LoadOrderList
        {
            get
            {
                // The order of this list is the order in which project sections are loaded, so a
                // section that depends on another must come after it. For example, Routes follows
                // IO Configuration so the I/O exists before routes to it are restored.
                return
                    new List<string>
                    {
                        "LegacyBeforeLoad",
                        "InteropDisables",
                        "Misc",
                        "DawControl",
                        "Monitoring",
                        "MuteGroup",
                        "Fader",
                        "Meter",
                        "DynamicAutomation",
                        "AutomationSystem",
                        "Project Snapshot",
                        "Changes Snapshot",
                        "Cue#",
                        "Cue List",
                        "Event List",
                        "IO Configuration",
                        "Routes",
                        "Solo",
                        "PanningSetup",
                        "ProductionAutomation",
                        "AfvControl",
                        "LegacyLoadOnly"
                    }.ToList();
            }
        }

        /// <summary>
        /// Performs the initialisation tasks that run after the client has been created.
        /// </summary>
        public override void DoLateInitTasks(Client client)
        {
            // Subscribe before the assigner functions are created so that no command mode change
            // made during their creation is missed.
            client.CommandModeChanged += OnCommandModeChanged;

            Singleton<Project>.Instance.CreateAudioServerAssignerFunctionsAndControls();

            // background checks
            Singleton<Project>.Instance.Server.BackgroundCtrl.StartBackgroundChecker();
        }

        /// <summary>
        /// Handles a command mode change.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private static void OnCommandModeChanged(object sender, CommandModeChangedEventArgs e)
        {
            // Entering Studio mode turns input timeouts off at once. Only a move from Studio back
            // to Normal turns them on again, and then only after a delay. Any other change of mode
            // leaves the timeouts as they are.
            if (e.NewMode == CommandMode.Load)
            {
                // disable input timeouts.
                ((ConnectedAssigner)Assigner.TheAssigner).DisableInputTimout();
            }
            else if (e.OldMode == CommandMode.Load && e.NewMode == CommandMode.Reset)
            {
                // Enable input timeouts after a delay.
                ((ConnectedAssigner)Assigner.TheAssigner).EnableInputTimoutAfterDelay();
            }
        }
        #endregion
    }
}
