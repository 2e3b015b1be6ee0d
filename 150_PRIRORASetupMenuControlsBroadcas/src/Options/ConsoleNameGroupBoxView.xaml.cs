using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options {
    public class ConsoleNameGroupBoxView : GroupBox, IComponentConnector {
        internal Grid LayoutRoot;
        internal PriroraTextBox NameBox;
        private bool contentLoaded;
        public ConsoleNameGroupBoxView() {
            InitializeComponent();
        }
        private void NameBox_OnTextChanged(object sender, TextChangedEventArgs e) {
            var dataContext = DataContext as ConsoleNameViewModel;
            if (dataContext != null) {
                dataContext.CurrentName = NameBox.Text;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            var uri_init = new Uri("/SetupMenu.Controls.Broadcast;component/options/consolenamegroupboxview.xaml", UriKind.Relative);
            Application.LoadComponent(this, uri_init);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
                case 1: {
                        this.LayoutRoot = (Grid)target;
                        return;
                    }
                case 2: {
                        this.NameBox = (PriroraTextBox)target;
                        this.NameBox.TextChanged += new TextChangedEventHandler(NameBox_OnTextChanged);
                        return;
                    }
                default: {
                        contentLoaded = true;
                        return;
                    }
            }
        }
    }
}
