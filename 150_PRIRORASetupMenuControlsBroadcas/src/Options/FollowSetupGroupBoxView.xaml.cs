/*
 * Code-behind for a follow-setup panel. The user selects whole rows and columns of the view
 * model's data matrix, then sets, toggles or clears the boolean following states in them.
 * EditButton turns edit mode on and off. While it is on, each checked editing check box is kept in
 * _editingSet, and its DataContext (a row AxisEntry, or a GridViewColumn whose Header is an
 * AxisEntry) chooses the affected cells. Selection changes, edit-mode changes and bulk actions all
 * end in UpdateButtonStates, and leaving edit mode unchecks and forgets the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using PRIRORA.DisplayUtils.DataProjection;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.SwitchFollowing;
using PRIRORA.WpfCustomControls;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    ///     Interaction logic for FollowSetupGroupBoxView.xaml
    /// </summary>
    public partial class FollowSetupGroupBoxView
    {
        /// <summary>
        /// Toggle buttons currently checked for editing, in the order they were checked; every read
        /// or change of the list takes a lock on the list itself.
        /// </summary>
        private readonly List<ToggleButton> _editingSet = new List<ToggleButton>();

        public FollowSetupGroupBoxView()
        {
            InitializeComponent();
        }

        [CanBeNull]
        private FollowSetupViewModel SetupViewModel => DataContext as FollowSetupViewModel;

        /// <summary>
        /// Data contexts of the selected buttons with nulls dropped, copied to an array so callers
        /// can use them outside the lock.
        /// </summary>
        private object[] EditingData
        {
            get
            {
                lock (_editingSet)
                {
                    return _editingSet.Select(b => b.DataContext).WhereNotNull().ToArray();
                }
            }
        }

        /// <summary>
        /// Recomputed lazily on every enumeration. With row A and column B selected, it yields the
        /// valid states in row A and in column B, and yields the cell at A,B only once because of
        /// Distinct. It yields nothing when there is no view model, no matrix or no selection.
        /// </summary>
        private IEnumerable<FollowingStateViewModel> EditableStates
        {
            get
            {
                var dataMatrix = SetupViewModel?.DataMatrix;
                if (dataMatrix == null) yield break;
                var objects = EditingData;
                if (objects.Length == 0) yield break;

                var rows = objects.OfType<AxisEntry>();
                var columns = objects.OfType<GridViewColumn>().Select(c => c.Header).OfType<AxisEntry>();
                foreach (var state in Enumerables.Flatten(new IEnumerable<object>[]
                    {
                        dataMatrix.SelectDataInRows(rows),
                        dataMatrix.SelectDataInColumns(columns)
                    })
                    .OfType<FollowingStateViewModel>()
                    .Distinct()
                    .Where(s => s.Value.InputValidity == InputValidity.Valid))
                    yield return state;
            }
        }

        private void ApplyToEditableStates(Action<FollowingStateViewModel> action)
        {
            foreach (var state in EditableStates) action(state);
            UpdateButtonStates();
        }

        private void UpdateButtonStates()
        {
            if (!EditButton.Checked)
            {
                // Leaving edit mode drops the selection and returns early, so the bulk buttons
                // keep their previous enabled state.
                ClearEditingSelection();
                return;
            }

            var states = EditableStates.ToArray();
            // If the selection holds one true and one false state, all three buttons are enabled.
            // If every state is true, SetAllButton is disabled. An empty selection disables all
            // three.
            SetAllButton.IsEnabled = states.Any(fs => !fs.Value.Value);
            ToggleAllButton.IsEnabled = states.Any();
            ClearAllButton.IsEnabled = states.Any(fs => fs.Value.Value);
        }

        private void ClearEditingSelection()
        {
            lock (_editingSet)
            {
                // Iterates a copy because unchecking can run handlers such as
                // EditingCheckBox_Unchecked that remove from _editingSet. The lock is re-entrant
                // on the same thread, so that nested lock does not block.
                foreach (var toggleButton in _editingSet.ToArray())
                    toggleButton.IsChecked = false;
                _editingSet.Clear();
            }
        }

        private void EditButton_OnClick(object sender, RoutedEventArgs e)
        {
            // toggle editing mode and then recalculate current state
            EditButton.Checked = !EditButton.Checked;
            UpdateButtonStates();
        }

        private void DataCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateButtonStates();
        }

        private void DataCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            UpdateButtonStates();
        }

        private void EditingCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as PriroraCheckBox;
            lock (_editingSet)
                _editingSet.Add(checkBox);
            UpdateButtonStates();
        }

        private void EditingCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as PriroraCheckBox;
            lock (_editingSet)
                _editingSet.Remove(checkBox);
            UpdateButtonStates();
        }

        private void SetAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyToEditableStates(fs => fs.Value.Value = true);
        }

        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyToEditableStates(fs => fs.Value.Value = !fs.Value.Value);
        }

        private void ClearAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyToEditableStates(fs => fs.Value.Value = false);
        }

        private void EventSetter_OnHandler(object sender, TouchEventArgs e)
        {
            // Marks the touch event handled when ProcessUtil.ShouldHandleTouchEvents is true,
            // which stops it routing further.
            if (ProcessUtil.ShouldHandleTouchEvents)
                e.Handled = true;
        }
    }
}
