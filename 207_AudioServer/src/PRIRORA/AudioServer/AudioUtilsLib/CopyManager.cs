namespace PRIRORA.AudioServer.AudioUtilsLib
{
    /// <summary>
    /// The audio server's channel copy, which the path list's copy (092) reaches through "ChannelCopyFunc" and
    /// "BusFeedCopyFunc" to copy sections and bus feeds of a source path to other paths. The copying itself needs the
    /// paths' section functions, which the tree does not hold yet, so the manager makes no functions.
    /// </summary>
    public sealed class CopyManager
    {
    }
}
