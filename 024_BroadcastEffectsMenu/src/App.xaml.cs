using System;
using System.Windows;

namespace BroadcastEffectsMenu
{
    public class App : Application 
    {
        private bool _contentLoaded;

        public App()
        {
        }

        private readonly EffectsMenuApp  _effectsMenu = new EffectsMenuApp();

        private EffectsMenuApp EffectsMenuApp
        {
            get { return _effectsMenu; }
        }


        private void App_OnStartup(object sender, StartupEventArgs args)
        {
            EffectsMenuApp.AppStartup(this, sender, args);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void ResolveTreeNode() 
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(App_OnStartup);
            System.Uri resourceLocater = new System.Uri("/BroadcastEffectsMenu;component/app.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.STAThreadAttribute()]
        public static void Main() 
        {
            App app = new App();
            app.ResolveTreeNode();
            app.Run();
        }
    }
}
