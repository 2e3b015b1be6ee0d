/*
 * Declares scrolling by direction or to a position, plus a select action.
 */
namespace PRIRORA.GUIUtils
{
    public interface IConfigDetailSelector
    {
        void Scroll(bool up);
        void Scroll(int position);
        void Select();
    }
}
