using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options {
    public class AutoMixSetupGroupBoxView : GroupBox, IComponentConnector {
        private bool contentLoaded;
        public AutoMixSetupGroupBoxView() {
            InitializeComponent();
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            var uri_init = new Uri("/SetupMenu.Controls.Broadcast;component/options/automixsetupgroupboxview.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri_init);
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
