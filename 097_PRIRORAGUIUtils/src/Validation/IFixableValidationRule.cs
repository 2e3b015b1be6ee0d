/*
 * Declares one method that takes a text and returns a string.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public interface IFixableValidationRule
    {
        string FixText(string text);
    }
}
