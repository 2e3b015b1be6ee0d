namespace BroadcastChannelView {
    public class ChannelViewApplication : System.Windows.Application {

        public ChannelViewApplication() {
        }

        private bool contentLoaded;
        private readonly ChannelViewApp appHelper = new ChannelViewApp();
        
        #region Assorted Getters
        private ChannelViewApp ChannelViewApp {
            get {
                return appHelper;
            }
        }
        #endregion

        private void App_OnStartup(object sender, System.Windows.StartupEventArgs args) {
            if (!PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole) {
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
            ChannelViewApp.AppStartup(this, sender, args);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void ConnectDevice() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(this.App_OnStartup);
            System.Uri resourceLocater = new System.Uri("/BroadcastChannelView;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            ChannelViewApplication application = new ChannelViewApplication();
            application.ConnectDevice();
            application.Run();
        }
    }
}
