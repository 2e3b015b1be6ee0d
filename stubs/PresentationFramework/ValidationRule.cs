// Stand-in for WPF's System.Windows.Controls.ValidationRule and ValidationResult (PresentationFramework), which Mono has
// not: view models that keep validation rules for their text boxes (190's ValueDisplayStringViewModel, with 097's
// rules) can then be made under Mono. A rule checks a value and gives whether it is valid and, if not, why.
using System.Globalization;

namespace System.Windows.Controls
{
    public abstract class ValidationRule
    {
        protected ValidationRule()
        {
        }

        public abstract ValidationResult Validate(object value, CultureInfo cultureInfo);

        /// <summary>Whether the rule also runs when the bound source updates the target (151's external comms page sets it).</summary>
        public bool ValidatesOnTargetUpdated { get; set; }
    }

    public class ValidationResult
    {
        public ValidationResult(bool isValid, object errorContent)
        {
            IsValid = isValid;
            ErrorContent = errorContent;
        }

        public bool IsValid { get; }

        public object ErrorContent { get; }

        public static ValidationResult ValidResult { get; } = new ValidationResult(true, null);
    }
}
