/*
 * Extends a file system node with a bindable check mark, a flag for whether toggling is enabled,
 * and a command that toggles it; both flags notify only on a real change.
 */
using System.Windows.Input;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class CheckableFileSystemNodeViewModel : FileSystemNodeViewModel
    {
        public bool IsChecked
        {
            get { return m_isChecked; }
            set
            {
                if( m_isChecked != value )
                {
                    m_isChecked = value;
                    OnPropertyChanged( "IsChecked" );
                }
            }
        }

        public bool ToggleCheckEnabled
        {
            get { return m_checkEnabled; }
            set
            {
                if( m_checkEnabled != value )
                {
                    m_checkEnabled = value;
                    OnPropertyChanged( "ToggleCheckEnabled" );
                }
            }
        }

        public ICommand ToggleCheckCommand
        {
            // With no command assigned, the shared do-nothing command from the base class is
            // returned, so a binding never receives null.
            get { return m_checkCommand ?? s_defaultCommand; }
            set { m_checkCommand = value; }
        }

        private ICommand m_checkCommand;
        /// <summary>
        /// Both constructors pass straight to the base; the node starts unchecked and with toggling
        /// disabled.
        /// </summary>
        public CheckableFileSystemNodeViewModel(DirItem dirItem)
            : base( dirItem )
        {
        }

        public CheckableFileSystemNodeViewModel( DirItem dirItem, FsNodeMetadataViewModel mdVm )
            : base( dirItem, mdVm )
        {
        }

        private bool m_isChecked;
        private bool m_checkEnabled;
    }
}
