using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public interface IFileBrowserDisplayHandler
    {
        void SendBrowseData(ValueEventArgs guiData);
        void ReportError(string errorStr);
    }
}
