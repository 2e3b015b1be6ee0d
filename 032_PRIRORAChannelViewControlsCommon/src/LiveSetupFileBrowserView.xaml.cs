/*
 * Code-behind whose base type and content both come from the XAML part of this partial class.
 */
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.ChannelView.ViewModels.Common;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class LiveSetupFileBrowserView
    {
        public LiveSetupFileBrowserView()
        {
            this.InitializeComponent();
        }
    }
}
