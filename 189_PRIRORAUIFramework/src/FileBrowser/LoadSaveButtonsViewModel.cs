/*
 * Drives the enabled state of a file browser's load, save and save-as buttons. Callers change
 * permission switches through the Set methods, the inhibit flags and the current load and save
 * target nodes; each of these recomputes LoadEnabled, SaveEnabled and SaveAsEnabled in
 * UpdateEnabledFlags, and only those derived flags notify bindings. The commands are handed in
 * once and exposed read-only, with the two extra load variants optional. Save-as text, its
 * keyboard window title, default file name and validation rules are held for the view.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.UIFramework.FileBrowser
{
    public class LoadSaveButtonsViewModel : ViewModel
    {
        /// <summary>
        /// Starts with commands allowed, saving allowed and save-as-only off; with no target nodes
        /// yet, the first UpdateEnabledFlags yields Load off, Save off and SaveAs on.
        /// </summary>
        public LoadSaveButtonsViewModel( ICommand load, ICommand save, ICommand saveas, ICommand loadWithoutExternalRoutes = null, ICommand loadWithOwnershipOverride = null)
        {
            m_loadCommand = load;
            m_saveCommand = save;
            m_saveAsCommand = saveas;
            m_loadWithoutExternalRoutesCommand = loadWithoutExternalRoutes;
            m_loadWithOwnershipOverrideCommand = loadWithOwnershipOverride;

            AnyCommandsAllowed = m_saveCommandsAllowed = true;
            m_onlySaveAsCommandAllowed = false;

            UpdateEnabledFlags();
        }

        public string SaveAsStr
        {
            get { return m_saveAsStr; }
            set
            {
                if( m_saveAsStr == value ) return;
                m_saveAsStr = value;
                OnPropertyChanged( "SaveAsStr");
            }
        }

        public string SaveAsKeyboardTitle
        {
            get { return m_saveAsKeyboardTitle; }
            private set
            {
                if( m_saveAsKeyboardTitle == value )
                    return;
                m_saveAsKeyboardTitle = value;
                OnPropertyChanged( "SaveAsKeyboardTitle" );
            }
        }

        /// <summary>
        /// The private setter means the value changes only through SetSaveAsKeyboardWindowNames.
        /// </summary>
        public virtual string DefaultSaveAsFileName
        {
            get { return m_saveAsKeyboardFileValue; }
            private set
            {
                if( m_saveAsKeyboardFileValue == value )
                    return;
                m_saveAsKeyboardFileValue = value;
                OnPropertyChanged( "DefaultSaveAsFileName" );
            }
        }

        /// <summary>
        /// These two flags are plain bindable values and take no part in UpdateEnabledFlags.
        /// </summary>
        public bool LoadWithoutExternalRoutesAllowed
        {
            get { return m_loadWithoutExternalRoutesAllowed; }
            set
            {
                if( m_loadWithoutExternalRoutesAllowed == value )
                    return;
                m_loadWithoutExternalRoutesAllowed = value;
                OnPropertyChanged( "LoadWithoutExternalRoutesAllowed" );
            }
        }

        public bool LoadWithOwnershipOverrideAllowed
        {
            get { return m_loadWithOwnershipOverrideAllowed; }
            set
            {
                if( m_loadWithOwnershipOverrideAllowed == value )
                    return;
                m_loadWithOwnershipOverrideAllowed = value;
                OnPropertyChanged( "LoadWithOwnershipOverrideAllowed" );
            }
        }

        /// <summary>
        /// Sets the keyboard window title and default file name together; each raises its own
        /// change only if it differs.
        /// </summary>
        public void SetSaveAsKeyboardWindowNames( string title, string fileName )
        {
            SaveAsKeyboardTitle = title;
            DefaultSaveAsFileName = fileName;
        }
        
        /// <summary>
        /// The three permission setters below only store the value and raise no change event; the
        /// public Set methods pair each store with a recompute of the derived flags.
        /// </summary>
        public bool AnyCommandsAllowed
        {
            get { return m_anyCommandsAllowed; }
            private set
            {
                m_anyCommandsAllowed = value;
            }
        }
        private bool m_anyCommandsAllowed;

        public bool SaveCommandsAllowed
        {
            get { return m_saveCommandsAllowed; }
            private set
            {
                m_saveCommandsAllowed = value;
            }
        }
        private bool m_saveCommandsAllowed;

        public bool OnlySaveAsCommandAllowed
        {
            get { return m_onlySaveAsCommandAllowed; }
            private set
            {
                m_onlySaveAsCommandAllowed = value;
            }
        }
        private bool m_onlySaveAsCommandAllowed;

        public bool LoadEnabled
        {
            get { return m_loadEnabled; }
            private set
            {
                if( m_loadEnabled == value )
                    return;
                m_loadEnabled = value;
                OnPropertyChanged( "LoadEnabled" );
            }
        }

        public bool SaveEnabled
        {
            get { return m_saveEnabled; }
            private set
            {
                if( m_saveEnabled == value )
                    return;
                m_saveEnabled = value;
                OnPropertyChanged( "SaveEnabled" );
            }
        }

        /// <summary>
        /// The setter is public, but any later call to UpdateEnabledFlags overwrites whatever was
        /// set here.
        /// </summary>
        public bool SaveAsEnabled
        {
            get { return m_saveAsEnabled; }
            set
            {
                if( m_saveAsEnabled == value )
                    return;
                m_saveAsEnabled = value;
                OnPropertyChanged( "SaveAsEnabled" );
            }
        }
        /// <summary>
        /// The inhibit setters recompute the derived flags but raise no change for the inhibit
        /// value itself.
        /// </summary>
        public bool LoadInhibited
        {
            get { return m_loadInhibited; }
            set 
            { 
                m_loadInhibited = value;
                UpdateEnabledFlags();
            }
        }

        public bool SaveInhibited
        {
            get { return m_saveInhibited; }
            set 
            { 
                m_saveInhibited = value;
                UpdateEnabledFlags();
            }
        }

        /// <summary>
        /// Flags are recomputed before the target change is announced, so a listener reacting to
        /// CurrentLoadTargetNode already sees the new LoadEnabled.
        /// </summary>
        public FileSystemNodeViewModel CurrentLoadTargetNode
        {
            get { return m_currentLoadTargetNode; }
            set 
            { 
                m_currentLoadTargetNode = value;
                UpdateEnabledFlags();
                OnPropertyChanged("CurrentLoadTargetNode");
            }
        }

        public FileSystemNodeViewModel CurrentSaveTargetNode
        {
            get { return m_currentSaveTargetNode; }
            set 
            { 
                m_currentSaveTargetNode = value;
                UpdateEnabledFlags();
                OnPropertyChanged("CurrentSaveTargetNode");
            }
        }

        /// <summary>
        /// Replacing the list raises no change event, so a view that already read it keeps the old
        /// list.
        /// </summary>
        public List<ValidationRule> SaveAsValidationRules
        {
            get { return m_saveAsValidationRules; }
            set { m_saveAsValidationRules = value; }
        }

        public void SetAnyCommandsAllowed( bool active )
        {
            AnyCommandsAllowed = active;
            UpdateEnabledFlags();
        }

        public void SetSaveCommandsAllowed( bool saveAllowed )
        {
            SaveCommandsAllowed = saveAllowed;
            UpdateEnabledFlags();
        }

        public void SetOnlySaveAsCommandAllowed( bool saveAsOnlyAllowed )
        {
            OnlySaveAsCommandAllowed = saveAsOnlyAllowed;
            UpdateEnabledFlags();
        }

        /// <summary>
        /// The two optional load commands are null when the constructor was not given them.
        /// </summary>
        public ICommand LoadWithoutExternalRoutesCommand
        {
            get { return m_loadWithoutExternalRoutesCommand; }
        }
        public ICommand LoadWithOwnershipOverrideCommand
        {
            get { return m_loadWithOwnershipOverrideCommand; }
        }
        public ICommand LoadCommand
        {
            get { return m_loadCommand; }
        }
        public ICommand SaveAsCommand
        {
            get { return m_saveAsCommand; }
        }
        public ICommand SaveCommand
        {
            get { return m_saveCommand; }
        }

        #region Internals
            
        /// <summary>
        /// Load needs a file target and no inhibit; Save also needs saving allowed, save-as-only
        /// off and a target that is not read-only; SaveAs ignores targets entirely. For example,
        /// after SetOnlySaveAsCommandAllowed(true) Save is off whatever the target while SaveAs
        /// stays on as long as AnyCommandsAllowed holds; SetSaveCommandsAllowed(false) with
        /// save-as-only off turns SaveAs off too.
        /// </summary>
        private void UpdateEnabledFlags()
        {
            // Each assignment goes through a setter that raises a change only when the value
            // differs.
            LoadEnabled = AnyCommandsAllowed
                && m_currentLoadTargetNode != null 
                && m_currentLoadTargetNode.IsFile
                && !LoadInhibited;

            SaveEnabled = AnyCommandsAllowed
                && SaveCommandsAllowed
                && !OnlySaveAsCommandAllowed
                && m_currentSaveTargetNode != null
                && m_currentSaveTargetNode.IsFile
                && !m_currentSaveTargetNode.IsReadOnly
                && !SaveInhibited;

            SaveAsEnabled = AnyCommandsAllowed 
                && (SaveCommandsAllowed || OnlySaveAsCommandAllowed);
        }
            
        private string m_saveAsStr;
        private string m_saveAsKeyboardTitle;
        private string m_saveAsKeyboardFileValue;
        private bool m_loadWithOwnershipOverrideAllowed;
        private bool m_loadWithoutExternalRoutesAllowed;
        private bool m_loadEnabled;
        private bool m_saveEnabled;
        private bool m_saveAsEnabled;
        private bool m_loadInhibited;
        private bool m_saveInhibited;
        private FileSystemNodeViewModel m_currentLoadTargetNode;
        private FileSystemNodeViewModel m_currentSaveTargetNode;
        private List<ValidationRule> m_saveAsValidationRules;

        private readonly ICommand m_loadCommand;
        private readonly ICommand m_saveCommand;
        private readonly ICommand m_saveAsCommand;
        private readonly ICommand m_loadWithoutExternalRoutesCommand;
        private readonly ICommand m_loadWithOwnershipOverrideCommand;

        #endregion


    }
}
