using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// Stands in a tag list for a tag uid that no known tag has (the path live routing tags, 151), so the uid is kept
    /// when the list is applied again.
    /// </summary>
    public class DummyTagViewModel : ViewModel, ITagOrDummyTagViewModel
    {
        public DummyTagViewModel(int uidPlaceholder)
        {
            UidPlaceholder = uidPlaceholder;
        }

        /// <summary>The uid of the unknown tag.</summary>
        public int UidPlaceholder { get; }
    }
}
