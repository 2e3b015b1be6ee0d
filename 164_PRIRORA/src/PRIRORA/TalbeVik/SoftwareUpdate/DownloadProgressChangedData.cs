/*
 * Carries the download percentage that UpdateFileDownloader has already kept from going down.
 */
namespace PRIRORA.TalbeVik.SoftwareUpdate
{
    public class DownloadProgressChangedData
    {
        private readonly int _progressPercentage;

        public DownloadProgressChangedData( int progressPercentage )
        {
            _progressPercentage = progressPercentage;
        }

        public int ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }
        }
    }

    // End of File
}
