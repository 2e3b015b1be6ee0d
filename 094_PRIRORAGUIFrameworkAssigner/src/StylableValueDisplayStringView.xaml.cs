/*
 * Text display view that, once loaded, passes its ValidationRules on to the PriroraTextBox named
 * ActualTextBox in its template.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for StylableValueDisplayStringView.xaml.
    /// </summary>
    public partial class StyleableValueDisplayStringView : ValueDisplayStringViewBase
    {
        public StyleableValueDisplayStringView()
        {
            InitializeComponent();

            Loaded += LoadedHandler;
        }

        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            // Looked up on Loaded, once the template has been applied; a missing or differently
            // typed part leaves m_textBox null and attaches no rules.
            m_textBox = Template.FindName("ActualTextBox", this) as PriroraTextBox;
            if (m_textBox != null)
            {
                m_textBox.AdditionalValidationRules = ValidationRules;
            }
        }
    }
}
