using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Tells designers that TextBoxStyle takes styles for PriroraTextBox.
    /// </summary>
    [StyleTypedProperty(Property = "TextBoxStyle", StyleTargetType = typeof(PriroraTextBox))]
    public class ValueDisplayStringViewBase : UserControl
    {
        /// <summary>
        /// PriroraTextBox encapsulates text box and text block implentations. This is the style to use for the text box. 
        /// Leave null to use defautl PriroraTextBox style. 
        /// </summary>
        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(null));

        /// <summary>
        /// Monodes the inner text box to display asterisk characters. This usually means making the inner text box 
        /// only change text when OK'd on the keyboard.
        /// </summary>
        public static readonly DependencyProperty PasswordModeProperty =
            DependencyProperty.Register("PasswordMode", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

        /// <summary>
        /// If set, then the text get/set ValueAndDisplay entities should implement INotifyValidation: which delegates to the
        /// data context ValidationRules property: a collection of ValidationRules.
        /// </summary>
        public static readonly DependencyProperty UseDataContextValidationRulesProperty =
            DependencyProperty.Register("UseDataContextValidationRules", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

        /// <summary>
        /// If the above is not set then INotifyValidation is not used on the inner text box value...
        /// Leave null for no validation
        /// </summary>
        public static readonly DependencyProperty ValidationRulesProperty =
            DependencyProperty.Register("ValidationRules", typeof(List<ValidationRule>), typeof(ValueDisplayStringViewBase));

        /// <summary>
        /// Sets the text margin, define less space to display text, defaults to 0
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(new Thickness(0.0)));

        /// <summary>
        /// When true, the disabled text box is drawn without a border, using
        /// InvisibleBorderDisabledBackgroundBrush from the derived view.
        /// </summary>
        public static readonly DependencyProperty InvisibleBorderWhenDisabledProperty =
            DependencyProperty.Register("InvisibleBorderWhenDisabled", typeof(bool), typeof(ValueDisplayStringViewBase), new UIPropertyMetadata(false));

        /// <summary>
        /// Null by default, so the keyboard title gets no prefix.
        /// </summary>
        public static readonly DependencyProperty KeyboardTitlePartProperty =
            DependencyProperty.Register("KeyboardTitlePart", typeof (string), typeof (ValueDisplayStringViewBase), new UIPropertyMetadata(null));

        /// <summary>
        /// Internal text box ref
        /// </summary>
        protected PriroraTextBox m_textBox;

        /// <summary>
        /// Exposes the ValueAndDisplay viewmodel data context.
        /// </summary>
        public ValueDisplayStringViewModel TextDisplayViewModel
        {
            // Null when the DataContext is anything other than ValueDisplayStringViewModel, so
            // callers must check for null.
            get { return DataContext as ValueDisplayStringViewModel; }
        }

        /// <summary>
        /// PriroraTextBox encapsulates text box and text block implentations. This is the style to use for the text box. 
        /// Leave null to use defautl PriroraTextBox style. 
        /// </summary>
        public Style TextBoxStyle
        {
            get { return (Style) GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        /// <summary>
        /// Monodes the inner text box to display asterisk characters. This usually means making the inner text box 
        /// only change text when OK'd on the keyboard.
        /// </summary>
        public bool PasswordMode
        {
            get { return (bool) GetValue(PasswordModeProperty); }
            set { SetValue(PasswordModeProperty, value); }
        }

        /// <summary>
        /// If set, then the text get/set ValueAndDisplay entities should implement INotifyValidation: which delegates to the
        /// data context ValidationRules property: a collection of ValidationRules.
        /// </summary>
        public bool UseDataContextValidationRules
        {
            get { return (bool) GetValue(UseDataContextValidationRulesProperty); }
            set { SetValue(UseDataContextValidationRulesProperty, value); }
        }

        /// <summary>
        /// If the above is not set then INotifyValidation is not used on the inner text box value...
        /// Leave null for no validation
        /// </summary>
        public List<ValidationRule> ValidationRules
        {
            get { return (List<ValidationRule>) GetValue(ValidationRulesProperty); }
            set { SetValue(ValidationRulesProperty, value); }
        }

        /// <summary>
        /// Sets the text margin, define less space to display text, defaults to 0
        /// </summary>
        public Thickness TextMargin
        {
            get { return (Thickness) GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        public bool InvisibleBorderWhenDisabled
        {
            get { return (bool) GetValue(InvisibleBorderWhenDisabledProperty); }
            set { SetValue(InvisibleBorderWhenDisabledProperty, value); }
        }

        /// <summary>
        /// This string will be displayed at the start of the keyboard title. For instance setting this to "_RouteAB_" would give the title "Cue Centric Monitoring_RouteAB_Source Level (dB)" 
        /// </summary>
        public string KeyboardTitlePart
        {
            get { return (string) GetValue(KeyboardTitlePartProperty); }
            set { SetValue(KeyboardTitlePartProperty, value); }
        }

        public ValueDisplayStringViewBase()
        {
            // Each instance gets its own list. A default set in the metadata would be one list
            // shared by every instance, so rules added to one view would show up in all.
            ValidationRules = new List<ValidationRule>();
        }

        /// <summary>
        /// Sets the text displayed in the user control -  but will on update inner/parent viewmodel (checks 'IsInEntryMode')
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            // only allow text input if user NOT doing programs
            if (m_textBox != null && m_textBox.IsHitTestVisible)
            {
                m_textBox.Text = text;
                // Commits straight away, as if the user had confirmed entry. This throws if the
                // DataContext is not a ValueDisplayStringViewModel.
                TextDisplayViewModel.SubmitInput();
            }
        }
    }
}
