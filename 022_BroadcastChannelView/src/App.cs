using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

using PRIRORA.TempestUtils;

namespace BroadcastChannelView
{
    /// <summary>
    /// Application Provides the WPF startup events for the channel view application.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]    
    public partial class App
    {
        /// <summary>
        /// The application delegate.
        /// </summary>
        private readonly ChannelViewApp broadcastBgcColorAppDelegate = new ChannelViewApp();

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
        }

        /// <summary>
        /// Gets the instance of the application delegate.
        /// </summary>
        private ChannelViewApp ChannelViewApp
        {
            get
            {
                return broadcastBgcColorAppDelegate;
            }
        }

        #region UI Framework

        /// <summary>
        /// Tasks to be performed to run the application.</summary>
        /// <param name="sender">The UI application obeject sending the event.</param>
        /// <param name="args">The event data.</param>
        private void App_OnStartup(object sender, StartupEventArgs args)
                        {
            /* Ensure that screen refresh will use the graphics hardware ONLY when actually running on the actual broadcast console's hardware.
            */
            if (!ProcessUtil.IsOnAConsole) {
                // WPF reads the render mode when it creates its render targets, so this is set
                // before AppStartup builds any window. Off console hardware every window is drawn
                // in software.
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            // The delegate receives this application object along with the event arguments.
            // Everything after the render mode choice happens inside the delegate.
            ChannelViewApp.AppStartup(this, sender, args);
        }

        #endregion UI Framework
    }
}
