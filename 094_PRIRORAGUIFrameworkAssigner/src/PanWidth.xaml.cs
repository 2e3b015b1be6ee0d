/*
 * User control code-behind that exposes two RealAssignerControlViewModel references, one for pan
 * data and one for width data, plus a Mute flag, as dependency properties for its markup to bind
 * to. The constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class PanWidth : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Both view model properties start as null and have no change callback, so the markup has
        /// to cope with them being unset until a parent binds them.
        /// </summary>
        public static readonly DependencyProperty PanDataViewModelProperty = DependencyProperty.Register("PanDataViewModel", typeof(RealAssignerControlViewModel), typeof(PanWidth), new PropertyMetadata(null));

        public RealAssignerControlViewModel PanDataViewModel
        {
            get { return (RealAssignerControlViewModel) GetValue(PanDataViewModelProperty); }
            set { SetValue(PanDataViewModelProperty, value); }
        }

        public static readonly DependencyProperty WidthDataViewModelProperty = DependencyProperty.Register("WidthDataViewModel", typeof(RealAssignerControlViewModel), typeof(PanWidth), new PropertyMetadata(null));

        public RealAssignerControlViewModel WidthDataViewModel
        {
            get { return (RealAssignerControlViewModel) GetValue(WidthDataViewModelProperty); }
            set { SetValue(WidthDataViewModelProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so Mute defaults to false.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register("Mute", typeof(bool), typeof(PanWidth));

        public bool Mute
        {
            get { return (bool)GetValue(MuteProperty); }
            set { SetValue(MuteProperty, value); }
        }

        #endregion //DependencyProperties
        
        public PanWidth()
        {
            InitializeComponent();
        }
    }
}
