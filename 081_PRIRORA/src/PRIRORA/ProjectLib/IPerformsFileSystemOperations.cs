/*
 * Contract for items that save themselves to, and load themselves from, a directory path.
 */
namespace PRIRORA.ProjectLib
{
    public interface IPerformsFileSystemOperations
    {
        void SaveToFileSystem(string path);
        void LoadFromFileSystem(string path);
        string ItemDetails();
    }
}
