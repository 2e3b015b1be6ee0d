namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    /// <summary>
    /// Called with the result when an update check completes.
    /// </summary>
    public delegate void UpdateCheckCompletedCallback(UpdateCheckCompletedData e);
}
