/*
 * Adds a selection flag, notified only on change, and a drive-selection command to a disk info
 * view model.
 */
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class SelectableDiskInfoViewModel : DiskInfoViewModel
    {
        public ICommand SelectDriveCommand { get; set; }

        public bool Selected
        {
            get { return m_selected; }
            set
            {
                if( m_selected != value )
                {
                    m_selected = value;
                    OnPropertyChanged( "Selected" );
                }
            }
        }

        public SelectableDiskInfoViewModel( ICommand selectCommand, string diskPath )
            : base( diskPath )
        {
            SelectDriveCommand = selectCommand;
        }

        /// <summary>
        /// This form leaves SelectDriveCommand null until a caller assigns it through the public
        /// setter.
        /// </summary>
        public SelectableDiskInfoViewModel( string diskPath )
            : base( diskPath )
        {
        }

        private bool m_selected;
    }
}
