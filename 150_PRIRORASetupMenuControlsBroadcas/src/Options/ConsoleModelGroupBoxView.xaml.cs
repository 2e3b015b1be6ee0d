using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options {
    public class ConsoleModelGroupBoxView : GroupBox, IComponentConnector {
        private bool contentLoaded;
        public ConsoleModelGroupBoxView() {
            InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            var uri_init = new Uri("/SetupMenu.Controls.Broadcast;component/options/consolemodelgroupboxview.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri_init);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
