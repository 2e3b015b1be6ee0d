/*
 * Keeps track of which one of a fixed set of EQ band groups is current. It lets the user step to
 * the previous or next group, or jump to the group that holds a given band. Stepping and jumping
 * never set the selection directly: they press the target group's Select switch. SelectedBandGroup
 * changes only when a group raises its Selected event, which the constructor wires to
 * CheckBandGroup. Every change of SelectedBandGroup recomputes the two CanSelect flags, and the
 * previous and next commands read those flags as their can-execute state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.EQ
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class BandGroupSelectorViewModel : ViewModel, ILoadsInAssignerScope 
    {
        #region Constructor

        /// <summary>
        /// Takes the groups in the order given, and that order decides which group counts as first
        /// and last. First throws when no groups are passed, so at least one group is required.
        /// </summary>
        public BandGroupSelectorViewModel(params BandGroupViewModel[] bandGroups)
        {
            BandGroups = new ReadOnlyCollection<BandGroupViewModel>(bandGroups.ToArray());
          
            foreach (var bandGroup in BandGroups)
            {
                bandGroup.Selected += CheckBandGroup;
            }
            
            // The backing field starts null, so this assignment runs the setter and its flag
            // update. The explicit update after the commands are attached repeats that work.
            SelectedBandGroup = BandGroups.First();
            
            AttachCommands();
            UpdateCanSelect();
        }
      
        private void AttachCommands()
        {
            SelectPreviousGroupCommand = new SimpleCommand
            {
                CanExecuteDelegate = param => CanSelectPreviousGroup,
                ExecuteDelegate = param => SelectPreviousGroup()
            };
            
            SelectNextGroupCommand = new SimpleCommand
            {
                CanExecuteDelegate = param => CanSelectNextGroup,
                ExecuteDelegate = param => SelectNextGroup()
            };
        }
        
        #endregion

        #region ILoadsInAssignerScope Implementation

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.Load(BandGroups);
            // Recomputes the flags after the groups are loaded into the scope.
            UpdateCanSelect();
        }

        #endregion

        
        #region Properties

        public ReadOnlyCollection<BandGroupViewModel> BandGroups { get; private set; }

        public BandGroupViewModel SelectedBandGroup
        {
            get { return _selectedBandGroup; }
            private set
            {
                if (_selectedBandGroup == value)
                    return;
                _selectedBandGroup = value;
                OnPropertyChanged("SelectedBandGroup");
                
                UpdateCanSelect();
            }
        }    

        public ICommand SelectPreviousGroupCommand { get; private set; }

        public ICommand SelectNextGroupCommand { get; private set; }

        public bool CanSelectPreviousGroup
        {
            get { return _canSelectPreviousGroup; }
            private set
            {
                if (_canSelectPreviousGroup == value)
                    return;
                _canSelectPreviousGroup = value;
                OnPropertyChanged("CanSelectPreviousGroup");
            }
        }

        public bool CanSelectNextGroup
        {
            get { return _canSelectNextGroup; }
            private set
            {
                if (_canSelectNextGroup == value)
                    return;
                _canSelectNextGroup = value;
                OnPropertyChanged("CanSelectNextGroup");
            }
        }
         
        #endregion

        #region Operations

        public bool SelectPreviousGroup()
        {
            return SelectGroup(currentNumber => currentNumber - 1);
        }

        public bool SelectNextGroup()
        {
            return SelectGroup(currentNumber=> currentNumber + 1);
        }

        private void UpdateCanSelect()
        {
            // The flags follow collection order. With three groups and the first one selected,
            // previous is false and next is true.
            CanSelectPreviousGroup = SelectedBandGroup != BandGroups.First();
            CanSelectNextGroup = SelectedBandGroup != BandGroups.Last();
        }

        private void CheckBandGroup(object sender, EventArgs eventArgs)
        {
            // A sender that is not a BandGroupViewModel gives null here. Stepping then returns
            // false until a group is selected again.
            var group = sender as BandGroupViewModel;
            SelectedBandGroup = group;
        }

        /// <summary>
        /// Moves by group Number, not by position: with groups numbered 1, 2 and 3 and group 2
        /// current, next looks for Number 3. Returns false when nothing is selected or when no
        /// group has the computed number, such as next from 3. A true result only means the press
        /// was sent.
        /// </summary>
        private bool SelectGroup(Func<int, int> selector)
        {
            if (SelectedBandGroup == null)
                return false;

            var groupNumberToSelect = selector(SelectedBandGroup.Number);

            var groupToSelect = BandGroups.FirstOrDefault(group => group.Number == groupNumberToSelect);
         
            if (groupToSelect == null)
                return false;
            
            ToggleOnBandGroup(groupToSelect);
            
            return true;
        }

        /// <summary>
        /// Returns false when no group spans the band, or when a spanning group's switch is already
        /// lit, which leaves the selection alone. Otherwise it presses the first spanning group:
        /// with groups covering bands 1–8 and 9–16, band 10 picks the second group.
        /// </summary>
        public bool SelectGroupContainingBandNumber(int bandNumber)
        {   
            var bandGroupsContainingBandNumber = GetBandGroupsContainingBandNumber(bandNumber).ToArray();
            
            if (bandGroupsContainingBandNumber.Length == 0)
                return false;

            if (bandGroupsContainingBandNumber.Any(group => group.Select.BoolLedState))
                return false;

            ToggleOnBandGroup(bandGroupsContainingBandNumber.First());
            
            return true;
        }

        private static void ToggleOnBandGroup(BandGroupViewModel oneToSelect)
        {
            oneToSelect.Select.ActualPressCommand.Execute(null);
        }

        private IEnumerable<BandGroupViewModel> GetBandGroupsContainingBandNumber(int bandNumber)
        {
            return BandGroups.Where(group => group.ContainsBandNumber(bandNumber));
        }

        #endregion
        
        #region Private Variables
        private BandGroupViewModel _selectedBandGroup;
        private bool _canSelectPreviousGroup;
        private bool _canSelectNextGroup;
        #endregion
    }
}
