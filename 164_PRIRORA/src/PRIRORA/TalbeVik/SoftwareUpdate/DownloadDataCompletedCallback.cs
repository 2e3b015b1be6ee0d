namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    /// <summary>
    /// Called with the result when a data download completes.
    /// </summary>
    public delegate void DownloadDataCompletedCallback(DownloadDataCompletedData e);
}
