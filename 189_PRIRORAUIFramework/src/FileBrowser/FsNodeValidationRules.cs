/*
 * Three path-name rules each supply the uniqueness test by building the candidate full path,
 * ParentDirectory.Path combined with the entered name, and comparing it with the Path of the
 * entries in ParentDirContents. The new-folder rule checks only directories and matches exact
 * case. The rename rule appends the checked node's extension and checks every entry. The save rule
 * appends SaveFileSuffix and ignores case. Each rule reports "not unique" when ParentDirContents
 * is null.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.IO;

using PRIRORA.Severity;
using PRIRORA.GUIUtils.HelperClasses;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class NewFolderValidationRule : PathNameValidationRule
    {
        public NewFolderValidationRule() : base()
        {
        }

        protected override bool IsUniqueFileOrDirectoryName(string newFolderName)
        {
            if (ParentDirContents != null)
            {
                // For example, parent "C:\a" and name "b" give "C:\a\b"; a file with that path
                // does not count as a clash, only a directory does.
                return ParentDirContents.Where(x => x.IsDir)
                                        .All(x => !string.Equals
                                            (
                                                x.Path,
                                                Path.Combine(ParentDirectory.Path, newFolderName)
                                            ));
            }

            return false;
        }
    }

    public class RenameValidationRule : PathNameValidationRule
    {
        public RenameValidationRule() : base()
        {
        }

        protected override bool IsUniqueFileOrDirectoryName(string newName)
        {
            if (ParentDirContents != null && CurrentCheckedNode != null)
            {
                foreach (var vm in ParentDirContents)
                {
                    // The node's own extension is appended, so renaming a ".wav" node to "x"
                    // compares against "...\x.wav" with case-sensitive equality.
                    if (vm.Path.Equals(Path.Combine(ParentDirectory.Path, newName + CurrentCheckedNode.FileExtension)))
                    {
                        return false;
                    }
                }
                return true;
            }

            // A missing node or contents list also counts as not unique.
            return false;
        }
    }

    public class SaveFileValidationRule : PathNameValidationRule
    {
        public SaveFileValidationRule() : base()
        {
            // Runs the rule when the bound value is set from the source too, so a prefilled name
            // is checked without the user typing.
            this.ValidatesOnTargetUpdated = true;
        }

        public string SaveFileSuffix { get; set; }

        protected override bool IsUniqueFileOrDirectoryName(string newName)
        {
            // The ignore-case comparison makes "A.xml" clash with an existing "a.xml".
            return ParentDirContents != null && ParentDirContents.All(x => !string.Equals
            (
               x.Path,
               Path.Combine(ParentDirectory.Path, newName + SaveFileSuffix),
               StringComparison.OrdinalIgnoreCase
            ));
        }
    }
}
