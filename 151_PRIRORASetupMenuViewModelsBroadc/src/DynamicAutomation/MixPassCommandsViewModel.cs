using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Helper;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    /// <summary>
    /// Turns operator input into mix pass requests sent through assignable console controls.
    /// LoadInScope must run before any command executes, because the assigner controls stay null
    /// until then.
    /// </summary>
    public class MixPassCommandsViewModel : PRIRORA.UIFramework.ViewModel, ILoadsInAssignerScope
    {
        #region Event Handlers

        /// <summary>
        /// Occurs when the value of <see cref="EditModeOn"/> changed.
        /// </summary>
        public event EventHandler EditModeOnChanged;

        #endregion

        #region Old

        private readonly ICommand _renameMixCommand;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _storeAsCommand;
        private readonly ICommand _loadMixCommand;

        #endregion

        #region Assigner

        /// <summary>
        /// Guards LoadInScope against a second call, which would replace controls that are already
        /// created.
        /// </summary>
        private bool _constructedAssigner;
        private AutoEventAssignerControl _renameMixPassAssigner;
        private AutoEventAssignerControl _removeMixPassAssigner;
        private AutoEventAssignerControl _storeAsAssigner;
        private AutoEventAssignerControl _loadMixPassAssigner;

        #endregion

        #region Members

        private bool _editMode;
        private string _storeAsString;
        private string _renameString;

        private readonly ICommand _toggleEditCommand;

        /// <summary>
        /// Both index lists are replaced wholesale by the setters, never edited in place, so they
        /// stay empty until the list view reports a selection.
        /// </summary>
        private List<int> _checkedMixPassIndexList = new List<int>();
        private List<int> _highlightedMixPassIndexList = new List<int>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MixPassCommandsViewModel"/> class.
        /// </summary>
        public MixPassCommandsViewModel()
        {
            _toggleEditCommand = new RelayCommand(ToggleEdit);

            _renameMixCommand = new RelayCommand(RenameMix);
            _deleteCommand = new RelayCommand(DeleteMix);
            _storeAsCommand = new RelayCommand(StoreMixAs);
            _loadMixCommand = new RelayCommand(LoadMix);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether edit mode is activated.
        /// </summary>
        public bool EditModeOn
        {
            get
            {
                return _editMode;
            }

            set
            {
                // Returning early keeps the property change, the enabled-state refresh and
                // EditModeOnChanged from firing when the value is unchanged.
                if (value == _editMode)
                {
                    return;
                }

                _editMode = value;
                OnPropertyChanged("EditModeOn");
                // Rename and Delete depend on edit mode, so their enabled flags must be
                // re-announced after every toggle.
                HandleEditModeChanged();

                EditModeOnChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="string"/> containing the name the current Mix Pass shall be stored as.
        /// </summary>
        public string StoreMixAsStr
        {
            get
            {
                return _storeAsString;
            }

            set
            {
                if (_storeAsString == value)
                {
                    return;
                }

                _storeAsString = value;
                OnPropertyChanged("StoreMixAsStr");
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="string"/> containing the new name of the checked Mix Pass.
        /// </summary>
        public string RenameMixStr
        {
            get
            {
                return _renameString;
            }

            set
            {
                if (_renameString == value)
                {
                    return;
                }

                _renameString = value;
                OnPropertyChanged("RenameMixStr");
            }
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the Rename Command should be enabled.
        /// </summary>
        public bool RenameCommandEnabled
        {
            get
            {
                // Rename needs exactly one checked pass, because a single new name cannot apply to
                // several passes.
                return EditModeOn && _checkedMixPassIndexList.Count == 1;
            }
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the Delete Command should be enabled.
        /// </summary>
        public bool DeleteCommandEnabled
        {
            get
            {
                return EditModeOn && this._checkedMixPassIndexList.Any();
            }
        }

        /// <summary>
        /// Gets a <see cref="bool"/> indicating whether the Mix Pass Command should be enabled.
        /// </summary>
        public bool LoadMixPassCommandEnabled
        {
            get
            {
                // Load uses the highlighted passes, not the checked ones, and needs exactly one.
                // Edit mode is not required.
                return _highlightedMixPassIndexList.Count == 1;
            }
        }

        #region Old

        /// <summary>
        /// Gets the Toggle Edit Mode Command.
        /// </summary>
        public ICommand ToggleEditCommand
        {
            get
            {
                return _toggleEditCommand;
            }
        }

        /// <summary>
        /// Gets the Rename Mix Command.
        /// </summary>
        public ICommand RenameMixCommand
        {
            get
            {
                return _renameMixCommand;
            }
        }

        /// <summary>
        /// Gets the Delete Mix Command.
        /// </summary>
        public ICommand DeleteMixCommand
        {
            get
            {
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Gets the Store Mix As Command.
        /// </summary>
        public ICommand StoreMixAsCommand
        {
            get
            {
                return _storeAsCommand;
            }
        }

        /// <summary>
        /// Gets the Load Mix Pass Command.
        /// </summary>
        public ICommand LoadMixPassCommand
        {
            get
            {
                return _loadMixCommand;
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Should be executed when any input affecting the enabled state of the Edit Mode buttons changed.
        /// </summary>
        private void HandleEditModeChanged()
        {
            OnPropertyChanged("RenameCommandEnabled");
            OnPropertyChanged("DeleteCommandEnabled");
        }

        /// <summary>
        /// Sets the list of requested Mix Pass indices.
        /// </summary>
        /// <param name="ids"> The Ids of the Mix Passes the list shall be set to. </param>
        public void SetHighlightedMixPassIds(List<int> ids)
        {
            // The caller's list is kept by reference, so later changes to that list by the caller
            // show up here without a property change.
            _highlightedMixPassIndexList = ids;
            OnPropertyChanged("LoadMixPassCommandEnabled");
        }

        /// <summary>
        /// Sets the list of checked Mix Pass indices.
        /// </summary>
        /// <param name="ids"> The Ids of the Mix Passes the list shall be set to. </param>
        public void SetCheckedMixPassIds(List<int> ids)
        {
            _checkedMixPassIndexList = ids;
            OnPropertyChanged("RenameCommandEnabled");
            OnPropertyChanged("DeleteCommandEnabled");
        }

        /// <summary>
        /// Toggles the edit mode.
        /// </summary>
        private void ToggleEdit(object obj)
        {
            EditModeOn = !EditModeOn;

            var relayCommand = ToggleEditCommand as RelayCommand;
            // Only the toggle command re-queries CanExecute. The other commands rely on the
            // *Enabled properties instead.
            relayCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requests renaming the single checked Mix Pass.
        /// </summary>
        private void RenameMix(object obj)
        {
            // Repeats the enabled-state check when the command runs, and also rejects a blank
            // name. Edit mode is not checked here.
            if (_checkedMixPassIndexList.Count == 1 && !string.IsNullOrWhiteSpace(RenameMixStr))
            {
                _renameMixPassAssigner.Send(new MixPassIdAndNameValueEventArgs(_checkedMixPassIndexList.First(), RenameMixStr));
                // The entry field is cleared only after a request was sent, so a rejected name
                // stays visible for correction.
                RenameMixStr = string.Empty;
            }
        }

        /// <summary>
        /// Requests removing all checked Mix Passes.
        /// </summary>
        private void DeleteMix(object obj)
        {
            if (_checkedMixPassIndexList.Any())
            {
                // Sends one remove request per checked id, in list order. If the list holds
                // duplicates, the same id is sent more than once.
                foreach (var id in _checkedMixPassIndexList)
                {
                    _removeMixPassAssigner.Send(new IntValueEventArgs(id));
                }
            }
        }

        /// <summary>
        /// Requests storing the current mix under the entered name.
        /// </summary>
        private void StoreMixAs(object obj)
        {
            if (!string.IsNullOrWhiteSpace(StoreMixAsStr))
            {
                _storeAsAssigner.Send(new TextValueEventArgs(StoreMixAsStr));
                // Clearing the field keeps a second press from storing the same name again.
                StoreMixAsStr = string.Empty;
            }
        }

        /// <summary>
        /// Requests loading the single highlighted Mix Pass.
        /// </summary>
        private void LoadMix(object obj)
        {
            if (_highlightedMixPassIndexList.Count == 1)
            {
                _loadMixPassAssigner.Send(new IntValueEventArgs(_highlightedMixPassIndexList.First()));
            }
        }
        #endregion

        #region ILoadsInAssignerScope

        /// <summary>
        /// Loads this instance in the given <see cref="AssignerScope"/>.
        /// </summary>
        /// <param name="assignerScope">The assigner scope.</param>
        public void LoadInScope(AssignerScope assignerScope)
        {
            PriroraAssert.Assert(!_constructedAssigner);

            // Each control name is the scope's NamePrefix followed by the tag. For example, a
            // prefix of "A." with "LoadMixPass" gives "A.LoadMixPass".
            _renameMixPassAssigner = CreateAutoEventAssignerControl(assignerScope, "RenameMixPass");
            _removeMixPassAssigner = CreateAutoEventAssignerControl(assignerScope, "RemoveMixPass");
            _storeAsAssigner = CreateAutoEventAssignerControl(assignerScope, "StoreMixAs");
            _loadMixPassAssigner = CreateAutoEventAssignerControl(assignerScope, "LoadMixPass");

            _constructedAssigner = true;
        }

        /// <summary>
        /// Creates the <see cref="AutoEventAssignerControl"/>.
        /// </summary>
        /// <param name="assignerScope">The assigner scope.</param>
        /// <param name="tag">A tag.</param>
        private AutoEventAssignerControl CreateAutoEventAssignerControl(AssignerScope assignerScope, string tag)
        {
            return new AutoEventAssignerControl(assignerScope.NamePrefix + tag,
                assignerScope.Regularity, assignerScope.Regular, assignerScope.Index);
        }

        #endregion
    }
}
