namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// An item of a tag list: a tag, or a stand-in for a tag that is not known here.
    /// </summary>
    public interface ITagOrDummyTagViewModel
    {
    }
}
