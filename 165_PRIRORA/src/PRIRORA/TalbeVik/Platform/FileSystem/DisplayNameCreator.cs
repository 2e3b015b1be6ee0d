/*
 * Base for types that fill in a DirItem's display name; subclasses implement MakeDisplayName and
 * can call a shared helper that splits the name at an index.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public abstract class DisplayNameCreator
    {
        public abstract void MakeDisplayName(DirItem di);

        protected void SetNameAndExtension(DirItem di, int extnIndex)
        {
            if (di.IsDirectoryType)
            {
                di.FileExtension = "";
                return;
            }
            // A negative index means no extension; for example, "readme" with -1 gives index 6, so
            // the bare name is "readme" and the extension is empty.
            if (extnIndex < 0)
            {
                extnIndex = di.ItemName.Length;
            }
            di.ItemNameWithoutExtension = di.ItemName.Substring(0, extnIndex);
            di.FileExtension = di.ItemName.Substring(extnIndex);
        }
    }
}
