/*
 * String extension helpers that split a file or directory name at its first or last dot. They
 * return either the extension part, dot included, or the name part, and one strips a given suffix.
 * Names without a dot yield an empty extension or the whole name.
 */
using System;
using System.Linq;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public static class FileExtensionUtilsEx
    {
        public static String GetLastExtension(this String fileOrDirName)
        {
            // For example, "a.b.c" gives ".c". A name with no dot gives an empty string.
            if (fileOrDirName.Contains('.'))
            {
                int extPos = fileOrDirName.LastIndexOf(".", StringComparison.Ordinal);
                return fileOrDirName.Substring(extPos);
            }
            return String.Empty;
        }

        public static String GetAllExtensions(this String fileOrDirName)
        {
            if (fileOrDirName.Contains('.'))
            {
                // First dot, so "a.b.c" gives ".b.c" and ".bashrc" gives the whole name.
                int extPos = fileOrDirName.IndexOf(".", StringComparison.Ordinal);
                if (extPos > -1)
                {
                    return fileOrDirName.Substring(extPos);
                }
            }
            return String.Empty;
        }

        public static string GetNameWithNoExtensions(this string fileOrDirName)
        {
            if (string.IsNullOrWhiteSpace(fileOrDirName))
            {
                return string.Empty;
            }

            // No dot gives -1, which SubstringEx treats as the end, so the whole name is returned.
            // "a.b.c" gives "a", and ".bashrc" gives an empty string.
            var extPos = fileOrDirName.IndexOf(".", StringComparison.Ordinal);

            return SubstringEx(0, extPos, fileOrDirName);
        }

        public static string GetNameWithoutFinalExtension(this string fileOrDirName)
        {
            if (string.IsNullOrWhiteSpace(fileOrDirName))
            {
                return string.Empty;
            }

            // "a.b.c" gives "a.b". A name with no dot is returned unchanged.
            var extPos = fileOrDirName.LastIndexOf(".", StringComparison.Ordinal);

            return SubstringEx(0, extPos, fileOrDirName);
        }

        public static string RemoveSpecificExtensionFromEnd(this string fileName, string extension)
        {
            if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(extension))
            {
                return fileName;
            }

            // Ordinal and case-sensitive, so ".MP3" does not match ".mp3".
            var extensionPosition = fileName.LastIndexOf(extension, StringComparison.Ordinal);

            // True only when the last occurrence ends exactly at the end of the name. For example,
            // "song.mp3" with ".mp3" gives 4 + 4 = 8, the full length, so "song" is returned.
            if (extensionPosition + extension.Length == fileName.Length)
            {
                // The filename has an extension
                return extensionPosition > 0 ?
                    // There is actually a file name, remove the extension and return
                    fileName.Substring(0, extensionPosition) :
                    // There is no non-extension part to the filename, return as is
                    fileName;
            }

            return fileName;
        }

        private static string SubstringEx(int start, int end, string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return source;
            }

            // An end past the string or before the start, such as -1 for "not found", is widened
            // to the full length.
            if (end > source.Length || end < start)
            {
                end = source.Length;
            }

            // The end value is passed as a length. That equals the end index only because every
            // caller starts at 0.
            return start < 0 ? source : source.Substring(start, end);
        }
    }
}
