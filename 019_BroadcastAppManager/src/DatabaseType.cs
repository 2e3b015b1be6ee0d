namespace BroadcastAppManager
{
    using PRIRORA.Severity;
    using PRIRORA.TempestUtils;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;


    public class DatabaseType : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.TextBlock TestMode;

        internal PRIRORA.WpfCustomControls.UsageLevelBar UsageLevelBar;

        private bool _contentLoaded;

        public DatabaseType()
        {
            InitializeComponent();
            Stylus.SetIsPressAndHoldEnabled(this, false);

            if (ProcessUtil.PretendOnAConsole)
            {
                TestMode.Visibility = Visibility.Visible;
                s_trace.TraceEvent(TraceEventType.Warning, (int)TraceId.General, "PretendOnAConsole flag is true, this breaks some features in the app manager");
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastAppManagerMainWindow", SourceLevels.Warning);

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() 
        {
            if (_contentLoaded)
            {
                return; 
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/BroadcastAppManager;component/mainwindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                this.TestMode = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 2:
                this.UsageLevelBar = ((PRIRORA.WpfCustomControls.UsageLevelBar)(target));
                return;
            }
            
            this._contentLoaded = true;
        }
    }
}
