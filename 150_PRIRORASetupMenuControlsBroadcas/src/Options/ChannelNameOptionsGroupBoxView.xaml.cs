using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options {
    public class ChannelNameOptionsGroupBoxView : GroupBox, IComponentConnector {
        internal ChannelNameOptionsGroupBoxView Root;
        private bool contentLoaded;
        public ChannelNameOptionsGroupBoxView() {
            InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            var uri_init = new Uri("/SetupMenu.Controls.Broadcast;component/options/channelnameoptionsgroupboxview.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri_init);
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                this.Root = (ChannelNameOptionsGroupBoxView)target;
                return;
            }
            this.contentLoaded = true;
        }
    }
}
