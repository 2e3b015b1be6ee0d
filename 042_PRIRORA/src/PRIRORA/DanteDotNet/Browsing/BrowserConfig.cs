/*
 * Carries one browsing option, BrowseForSdps, which stays false until a caller sets it.
 */
namespace PRIRORA.DanteDotNet.Browsing
{
    public class BrowserConfig
    {
        private bool _browseForSdps = false;

        public BrowserConfig()
        {
        }

        public bool BrowseForSdps
        {
            get => _browseForSdps;
            set => _browseForSdps = value;
        }
    }
}
