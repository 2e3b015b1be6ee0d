/*
 * Simple button that carries an index fixed once at construction.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public class IndexedButtonViewModel : SimpleButtonViewModel
    {
        public int ButtonIndex { get; private set; }

        public IndexedButtonViewModel(int buttonIndex)
        {
            this.ButtonIndex = buttonIndex;
        }
    }
}
