/*
 * Abstract base whose subclasses name a metadata file and load its metadata; ExistsInDir checks
 * for that file in a directory.
 */
namespace PRIRORA.ProjectLib
{
    public abstract class MetadataWrapper : WorkElementData
    {
        public abstract string FileName { get; }

        public abstract ProjectMetadata GetMetadata();

        public bool ExistsInDir(string dirPath)
        {
            // An absolute FileName makes Path.Combine ignore dirPath.
            return System.IO.File.Exists(System.IO.Path.Combine(dirPath, FileName));
        }
    }
}
