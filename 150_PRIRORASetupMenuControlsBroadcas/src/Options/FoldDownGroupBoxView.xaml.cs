using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options {
    public class FoldDownGroupBoxView : GroupBox, IComponentConnector {
        private bool contentLoaded;
        public FoldDownGroupBoxView() {
            InitializeComponent();
        }
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            var uri_init = new Uri("/SetupMenu.Controls.Broadcast;component/options/folddowngroupboxview.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri_init);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this.contentLoaded = true;
        }
    }
}
