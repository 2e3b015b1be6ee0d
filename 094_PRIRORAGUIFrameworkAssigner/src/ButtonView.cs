using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(Property = "ButtonStyle", StyleTargetType = typeof(PriroraButton))]
    public class ButtonView : UserControl
    {
        public ButtonView()
        {
        }

        /// <summary>
        /// The default is looked up once, when the type is first used. Replacing the PriroraButton
        /// resource later does not change this default.
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(ButtonView), new UIPropertyMetadata(Application.Current.TryFindResource(typeof(PriroraButton))));
        /// <summary>
        /// AddOwner shares one property with PriroraButton, so Checked on either type is the same
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty = PriroraButton.CheckedProperty.AddOwner(typeof(ButtonView), new UIPropertyMetadata(CheckedPropertyChanged));
        /// <summary>
        /// Enabling is allowed unless a caller sets this to false.
        /// </summary>
        public static readonly DependencyProperty AllowEnablingProperty = DependencyProperty.Register("AllowEnabling", typeof(bool), typeof(ButtonView), new PropertyMetadata(true));

        public Style ButtonStyle
        {
            get => (Style)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        private static void CheckedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public bool AllowEnabling
        {
            get => (bool)GetValue(AllowEnablingProperty);
            set => SetValue(AllowEnablingProperty, value);
        }
    }
}
