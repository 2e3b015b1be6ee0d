/*
 * Builds one quick-load assigner child per quick-load slot and keeps them all pointed at the
 * single show file checked in a list. Exactly one checked file gives every slot that path and
 * enables the assign button. Any other count, or null, clears the path on every slot and disables
 * the button. Scope loading is passed on to the children, and assign-mode state is held here for
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner
{
    public class ShowFileQuickLoadViewModel : ContainerViewModel
    {
        public ShowFileQuickLoadViewModel()
        {
            QuickLoadShowfileButtonControls = new ShowFileQuickLoadAssignerViewModel[Constants.Sizes.NumQuickLoadShowfiles];
            for (int i = 0; i < QuickLoadShowfileButtonControls.Length; i++)
            {
                // Slots are numbered from 1, so array index 0 is slot 1.
                QuickLoadShowfileButtonControls[i] = new ShowFileQuickLoadAssignerViewModel(i + 1);
            }

            AddChildren(QuickLoadShowfileButtonControls.AsEnumerable());
        }

        #region properties
        public ShowFileQuickLoadAssignerViewModel[] QuickLoadShowfileButtonControls { get; private set; }
        #endregion

        #region methods
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Hands the scope to every child that loads in a scope, here the quick-load slots.
            LoadAllScopedChildren(assignerScope);
        }

        public void UpdatedCheckedShowfiles(IEnumerable<string> checkedShowfilesInfo)
        {
            // A null sequence gives a null count, which also differs from 1. So null, zero files
            // or two files all clear the paths and disable assigning.
            if (checkedShowfilesInfo?.Count() != 1)
            {
                QuickLoadShowfileButtonControls.ForEach(vm => vm.CheckedShowfilePath = string.Empty);
                IsAssignButtonEnabled = false;
                return;
            }

            // The sequence is enumerated again here; Single is safe because the count was just
            // checked to be 1.
            QuickLoadShowfileButtonControls.ForEach(vm => vm.CheckedShowfilePath = checkedShowfilesInfo.Single());

            IsAssignButtonEnabled = true;
        }
        #endregion

        #region USER_CODE_SECTION
        public bool IsAssignButtonEnabled
        {
            get { return _isAssignButtonEnabled; }

            set
            {
                // Notifies only on a real change; IsAssignModeActive below follows the same rule.
                if (_isAssignButtonEnabled == value) return;
                _isAssignButtonEnabled = value;

                OnPropertyChanged(nameof(IsAssignButtonEnabled));
            }
        }

        public bool IsAssignModeActive
        {
            get { return _isAssignModeActive; }

            set
            {
                if (_isAssignModeActive == value)
                    return;
                _isAssignModeActive = value;

                OnPropertyChanged(nameof(IsAssignModeActive));
            }
        }

        private bool _isAssignButtonEnabled;
        private bool _isAssignModeActive;
        #endregion
    }
}
