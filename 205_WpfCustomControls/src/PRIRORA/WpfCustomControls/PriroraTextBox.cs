using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' text box: a <see cref="TextBox"/> that the menus' styles target by type.
    /// </summary>
    public class PriroraTextBox : TextBox
    {
        /// <summary>
        /// Whether the user may edit the text (a box that is not editable opens no on-screen keyboard).
        /// </summary>
        public static readonly DependencyProperty EditableProperty =
            DependencyProperty.Register(nameof(Editable), typeof(bool), typeof(PriroraTextBox), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Set while an on-screen keyboard edits this box's text; styles can show it through a trigger.
        /// </summary>
        public static readonly DependencyProperty EditInProgressProperty =
            DependencyProperty.Register(nameof(EditInProgress), typeof(bool), typeof(PriroraTextBox), new FrameworkPropertyMetadata(false));

        public bool Editable
        {
            get { return (bool)GetValue(EditableProperty); }
            set { SetValue(EditableProperty, value); }
        }

        public bool EditInProgress
        {
            get { return (bool)GetValue(EditInProgressProperty); }
            set { SetValue(EditInProgressProperty, value); }
        }

        /// <summary>
        /// Validation rules that apply to the text besides those of its binding (null: none).
        /// </summary>
        public List<ValidationRule> AdditionalValidationRules { get; set; }

        /// <summary>
        /// The additional validation rules, none when <see cref="AdditionalValidationRules"/> is null.
        /// </summary>
        public IEnumerable<ValidationRule> GetAllAdditionalValidationRules()
        {
            return AdditionalValidationRules ?? Enumerable.Empty<ValidationRule>();
        }
    }
}
