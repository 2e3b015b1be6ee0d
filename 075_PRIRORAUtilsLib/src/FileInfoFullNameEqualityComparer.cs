using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Simple implementation of IEqualityComparer that allows comparison of two FileInfo objects by their Fullname.
    /// </summary>
    public class FileInfoFullNameEqualityComparer : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo x, FileInfo y)
        {
            // Ordinal, case-sensitive full path comparison; GetHashCode uses the same FullName so
            // equal paths hash alike.
            return x.FullName.Equals(y.FullName, StringComparison.Ordinal);
        }

        public int GetHashCode(FileInfo obj)
        {
            return obj.FullName.GetHashCode();
        }
    }
}
