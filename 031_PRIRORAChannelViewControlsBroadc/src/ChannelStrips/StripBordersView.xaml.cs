using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public class StripBordersView : Control, IComponentConnector
    {
        internal StripBordersView _userControl;
        private bool _contentLoaded;

        public StripBordersView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
        }


        /// <summary>
        ///    InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocator =
                new System.Uri("/ChannelView.Controls.Broadcast;component/channelstrips/stripbordersview.xaml",
                    System.UriKind.Relative);

            Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this._userControl = ((StripBordersView)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
