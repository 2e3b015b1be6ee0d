namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    /// <summary>
    /// Called with the current progress when a download's progress changes.
    /// </summary>
    public delegate void DownloadProgressChangedCallback(DownloadProgressChangedData e);
}
