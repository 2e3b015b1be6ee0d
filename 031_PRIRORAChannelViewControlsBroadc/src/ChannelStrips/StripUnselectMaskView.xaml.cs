using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public class StripUnselectMaskView : Control, IComponentConnector
    {
        private bool _contentLoaded;

        public StripUnselectMaskView()
        {
            InitializeComponent();
        }

        #region IComponentConnector Members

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
                new System.Uri("/ChannelView.Controls.Broadcast;component/channelstrips/stripunselectmaskview.xaml",
                    System.UriKind.Relative);

            Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }

        #endregion
    }
}
