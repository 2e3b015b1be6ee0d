/*
 * Exposes settings for a hold button as dependency properties for a template to use. All of them
 * are plain storage with fixed defaults and no change callbacks.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(Property = "HoldButtonStyle", StyleTargetType = typeof(HoldButton))]
    public class HoldButtonView : ContentControl
    {
        public HoldButtonView()
        {
        }

        /// <summary>
        /// The cast picks the metadata constructor that takes a callback, so the default value is
        /// null. No button style applies unless one is set.
        /// </summary>
        public static readonly DependencyProperty HoldButtonStyleProperty = DependencyProperty.Register("HoldButtonStyle", typeof(Style), typeof(HoldButtonView), new UIPropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// Short-press behaviour is off by default for both this flag and AcceptShortPress.
        /// </summary>
        public static readonly DependencyProperty UsesShortPressForOffProperty = DependencyProperty.Register("UsesShortPressForOff", typeof(bool), typeof(HoldButtonView), new PropertyMetadata(false));
        public static readonly DependencyProperty AcceptShortPressProperty = DependencyProperty.Register("AcceptShortPress", typeof(bool), typeof(HoldButtonView), new PropertyMetadata(false));
        /// <summary>
        /// Registering this separately from ButtonView's AllowEnabling makes it a distinct
        /// property. Both default to true.
        /// </summary>
        public static readonly DependencyProperty AllowEnablingProperty = DependencyProperty.Register("AllowEnabling", typeof(bool), typeof(HoldButtonView), new PropertyMetadata(true));

        public Style HoldButtonStyle
        {
            get => (Style)GetValue(HoldButtonStyleProperty);
            set => SetValue(HoldButtonStyleProperty, value);
        }

        public bool UsesShortPressForOff
        {
            get => (bool)GetValue(UsesShortPressForOffProperty);
            set => SetValue(UsesShortPressForOffProperty, value);
        }

        public bool AcceptShortPress
        {
            get => (bool)GetValue(AcceptShortPressProperty);
            set => SetValue(AcceptShortPressProperty, value);
        }

        public bool AllowEnabling
        {
            get => (bool)GetValue(AllowEnablingProperty);
            set => SetValue(AllowEnablingProperty, value);
        }
    }
}
