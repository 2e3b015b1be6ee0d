/*
 * Lets an item return its previous or next item and expose its editable PriroraTextBox.
 */
namespace PRIRORA.VirtualKeyboard
{
    using PRIRORA.WpfCustomControls;

    public interface IHasPrevNext
    {
        IHasPrevNext GoToPrevious();
        IHasPrevNext GoToNext();
        PriroraTextBox EditableTextBox { get; }
    }
}
