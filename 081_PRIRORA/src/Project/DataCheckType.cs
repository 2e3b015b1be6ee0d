namespace Project
{
    /// <summary>
    /// How the load work elements pick a client's stored item data: CheckDataVersion matches on the
    /// client type in the stored tag, the others on the client's own tag.
    /// </summary>
    internal enum DataCheckType
    {
        CheckDataVersion,
        urlInitialized,
        captionSet,
    }
}
