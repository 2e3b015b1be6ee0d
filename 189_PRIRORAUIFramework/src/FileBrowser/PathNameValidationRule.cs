/*
 * Provides the shared checks a WPF validation rule applies to a proposed file or directory name.
 * The parent directory's path must hold no invalid path characters, and the name must be
 * non-blank, free of invalid characters, not one of the reserved device names and not start with a
 * dot; derived rules then decide whether the trimmed name is unique. Assigning ExtraInvalidChars
 * rebuilds the character set. The parent directory, its contents and the node being checked are
 * held as settable properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;

namespace PRIRORA.UIFramework.FileBrowser
{
    public abstract class PathNameValidationRule : ValidationRule
    {
        private const string DefaultInvalidChars = "@";

        public string ExtraInvalidChars
        {
            get { return m_extraInvalidChars; }
            set
            {
                m_extraInvalidChars = value;
                InitInvalidChars();
            }
        }

        public List<string> InvalidfileNames
        {
            get { return m_invalidfileNames; }
            set { m_invalidfileNames = value; }
        }

        public FileSystemNodeViewModel ParentDirectory
        {
            get { return m_parentDirectory; }
            set { m_parentDirectory = value; }
        }

        public IEnumerable<FileSystemNodeViewModel> ParentDirContents
        {
            get { return m_siblingNodes; }
            set { m_siblingNodes = value; }
        }

        public FileSystemNodeViewModel CurrentCheckedNode
        {
            get { return m_currentCheckedNode; }
            set { m_currentCheckedNode = value; }
        }

        protected PathNameValidationRule()
        {
            InitInvalidChars();
        }

        public override ValidationResult Validate( object value, CultureInfo cultureInfo )
        {
            // A null value becomes the empty string, which fails the name check and yields the
            // invalid-name result.
            var pathName = ( value ?? string.Empty ).ToString();

            // The parent path is checked first and short-circuits; the name is checked untrimmed,
            // and only the uniqueness test gets trimmed text, e.g. " a.txt" is looked up as
            // "a.txt".
            if( HasValidParentPathName() 
                && HasValidFileOrDirName( pathName ) )
            {
                string trimmedPathName = pathName.Trim();

                if (!IsUniqueFileOrDirectoryName(trimmedPathName))
                {
                    return new ValidationResult(false, "File Already Exists");
                }

                return new ValidationResult(true, string.Empty);
            }

            return new ValidationResult(false, "Invalid or illegal name");
        }

        protected abstract bool IsUniqueFileOrDirectoryName( string newName );

        protected virtual bool HasValidFileOrDirName( string nameString )
        {
            if( !string.IsNullOrWhiteSpace( nameString ) )
            {
                // Each invalid character is turned into a one-character string and searched for in
                // the name.
                bool hasNoInvalidChars = m_invalidChars.All( _ => !nameString.Contains( _.ToString( CultureInfo.InvariantCulture ) ) );
                // List.Contains uses ordinal, case-sensitive string equality, so the name must
                // match an entry exactly.
                bool isNotReservedName = !m_invalidfileNames.Contains( nameString );
                bool isNotHidden = !nameString.StartsWith( "." );
                return hasNoInvalidChars && isNotReservedName && isNotHidden;
            }
            else
            {
                return false;
            }
        }

        protected virtual bool HasValidParentPathName()
        {
            return ParentDirectory != null && Path.GetInvalidPathChars()
                                                  .All( c => !ParentDirectory.Path.Contains( c.ToString() ) );
        }

        private void InitInvalidChars()
        {
            // A non-blank ExtraInvalidChars replaces the default "@" rather than adding to it; the
            // chosen characters are then unioned with the platform's invalid file name characters,
            // dropping duplicates, so ExtraInvalidChars "#" forbids "#" but allows "@".
            List<char> extraInvalidChars = DefaultInvalidChars.ToList();

            if( !string.IsNullOrWhiteSpace( ExtraInvalidChars ) )
            {
                extraInvalidChars = ExtraInvalidChars.ToCharArray().ToList();
            }

            m_invalidChars = Path.GetInvalidFileNameChars()
                                  .ToList()
                                  .Union( extraInvalidChars )
                                  .ToList();
        }



        private List<char> m_invalidChars;
        private string m_extraInvalidChars;
        private List<string> m_invalidfileNames = new List<string> { "aux", "com1", "com2", "com3", "com4", "com5", "com6", "com7", "com8", "com9"
            , "lpt1", "lpt2", "lpt3", "lpt4", "lpt5", "lpt6", "lpt7", "lpt8", "lpt9", "con", "nul", "prn"
        };

        private FileSystemNodeViewModel m_parentDirectory;
        private IEnumerable<FileSystemNodeViewModel> m_siblingNodes;
        private FileSystemNodeViewModel m_currentCheckedNode;
    }
}
