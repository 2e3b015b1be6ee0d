using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.AccessControlArgs;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.StatusBarLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.AccessControl.ViewModel
{
	/// <summary>
	/// View model for the access control setup dialog
	/// 
	/// This is primarily a view model with an updateable table
	/// </summary>
	public class AccessControlViewModel : AssignerControlViewModel, ILoadsInAssignerScope, IMakesInitialAssignments
	{
		/// <summary>
		/// Shared arguments that mean no column selected. Passing them clears the edit selection.
		/// </summary>
		private static readonly AccessControlLevelEditEventArgs s_emptyAccessControlLevelEditArgs = 
			new AccessControlLevelEditEventArgs();
		public event EventHandler<AccessControlDataTableEventArgs> DataTableChanged;
		public event Action PswdTextFieldChanged;
		public event EventHandler PswdChangeFinished;

		private const int MaxAccessLevels = 12;
		private const int NonMoveableColumnIndex = 2;
		private const int MinColumnIndexForMoveLeft = 3;

		private int m_activeColumnIndex;
		private Guid m_activeLevelId = Guid.Empty;
		private AccessLevelsDetailsTable m_accessLevelsTable;
		private bool m_hasPendingChanges;
		private bool m_columnEditActive;
		private bool m_tableEditActive;
		private string m_accessLevelNameSelectedForEdit = string.Empty;
		private string m_changeFinishedStoredPasswordEntry;
		private string m_changeFinishedConfirmPasswordEntry;
		private ActiveAccessControlLevelViewModel m_activeAccessLevel;
		private List<AccessControlLevelValues> m_accessControlLevelList;

		public AccessControlViewModel()
		{
			// -1 means no column is selected.
			m_activeColumnIndex = -1;

			AddChildren(ActiveAccessLevel = new ActiveAccessControlLevelViewModel());

			ActiveAccessLevel.ActiveLevelChanged += OnActiveLevelChanged;
		}

		#region Properties

		public ActiveAccessControlLevelViewModel ActiveAccessLevel
		{
			get { return m_activeAccessLevel; }
			set { m_activeAccessLevel = value; }
		}


		/// <summary>
		/// The list of all levels in the system 
		/// </summary>
		public List<AccessControlLevelValues> AccessControlLevels
		{
			get { return m_accessControlLevelList; }
			set { m_accessControlLevelList = value;	}
		}


		/// <summary>
		/// The Access Control Data Table
		/// </summary>
		public AccessLevelsDetailsTable AccessLevelsDetailsTable
		{
			get { return m_accessLevelsTable; }
			private set
			{
				m_accessLevelsTable = value;
				OnPropertyChanged("AccessLevelsDetailsTable");
			}
		}

		/// <summary>
		/// Whether or not any changes have been made to the data Table and are pending send
		/// </summary>
		public bool PendingChanges
		{
			get { return m_hasPendingChanges; }
			set
			{
				m_hasPendingChanges = value;
				OnPropertyChanged("PendingChanges");
			}
		}

		/// <summary>
		/// Whether or not the Column Editing checkboxes are editable
		/// </summary>
		public bool ColumnEditActive
		{
			get { return m_columnEditActive; }
			set
			{
				m_columnEditActive = value;
				OnPropertyChanged("ColumnEditActive");
			}
		}

		/// <summary>
		/// Whether or not the Table Editing checkboxes are editable
		/// </summary>
		public bool TableEditActive
		{
			get { return m_tableEditActive; }
			set
			{
				// Setting the same value does nothing, so no undo or notifications run. Leaving
				// edit mode with PendingChanges set throws the pending changes away.
				if (m_tableEditActive == value)
					return;

				m_tableEditActive = value;
				if (!value && PendingChanges)
					UndoPendingChanges();

				OnPropertyChanged("TableEditActive");
				SignalAddButtonStatus();
			}
		}

		/// <summary>
		/// Name of new Access Level to add when the Add button is pressed
		/// </summary>
		public string NewAccessLevelNameTextField
		{
			// The getter always returns empty so the bound field clears. Setting a value adds a
			// level right away.
			get { return string.Empty; }
			set
			{
				AddAccessLevel(value);
			}
		}

		/// <summary>
		/// Whether another access level can be added to the data table
		/// </summary>
		public bool LevelCanBeAdded => AccessLevelsDetailsTable?.Columns.Count <= MaxAccessLevels;
		/// <summary>
		/// The admin and default levels can't be renamed, moved or deleted.
		/// </summary>
		public bool LevelCanBeModified => m_activeLevelId != AccessControlFeatures.AdminId && m_activeLevelId != AccessControlFeatures.DefaultId;
		public bool LevelCanBeMovedLeft{ get; private set; }
		public bool LevelCanBeMovedRight { get; private set; }
		public string AccessLevelNameSelectedForEdit
		{
			get { return m_accessLevelNameSelectedForEdit; }
			private set { m_accessLevelNameSelectedForEdit = value; }
		}

		/// <summary>
		/// The typed in password in the view
		/// </summary>
		public string PswdTextField
		{
			// Stores the first entry only. ConfirmPswdTextField compares against it, so this one
			// must be set first.
			get { return string.Empty; }
			set
			{
				m_changeFinishedStoredPasswordEntry = value;
				OnPswdTextFieldChanged();
			}
		}

		protected void OnPswdTextFieldChanged()
		{
			PswdTextFieldChanged?.Invoke();
		}
		/// <summary>
		/// The confirmed password in the view
		/// </summary>
		public string ConfirmPswdTextField
		{
			get { return string.Empty; }
			set
			{
				m_changeFinishedConfirmPasswordEntry = value;
				ChangePasswordFinished();
			}
		}

		protected void OnPswdChangeFinished(bool success)
		{
			PswdChangeFinished?.Invoke(this, new BoolValueEventArgs(success));
		}

		/// <summary>
		/// The password entered to switch to a password protected level
		/// </summary>
		public string PswdValidationField
		{
			get { return string.Empty; }
			set
			{
				VerifyPasswordAndSwitchToLevel(value);
			}
		}

		#endregion


		#region Access Control Methods
		/// <summary>
		/// Apply changes to access control levels made locally in this dialog box
		/// </summary>
		public void ApplyChanges()
		{
			List<AccessControlLevelValues> accessControlLevels = AccessLevelsDetailsTable.GetAccessControlLevelValues();

			// An empty list is never sent. The user gets an error instead.
			if (accessControlLevels.Count > 0)
				EventAssignerControl?.Send(new AccessControlLevelEventArgs(accessControlLevels));
			else
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs("Unable to apply changes to the access control levels.", StatusMessageDuration.Long));
			}

			// Leaving edit mode runs UndoPendingChanges if PendingChanges is still set, so the
			// table shows the last received levels.
			TableEditActive = false;
		}
		
		/// <summary>
		/// Delete the currently selected access level
		/// </summary>
		public void DeleteAccessLevel()
		{
			// Guid.Empty means no column is selected for edit.
			if (m_activeLevelId.Equals(Guid.Empty))
				return;

			// Delete access level in table
			AccessLevelsDetailsTable.DeleteAccessLevel(m_activeColumnIndex, AccessLevelNameSelectedForEdit);
			// The deleted name is read here, before OnColumnEditActivated resets
			// AccessLevelNameSelectedForEdit to empty. Swapping these steps would send an empty
			// name.
			DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateColumnDeletedEventArgs(AccessLevelNameSelectedForEdit));

			// Release ColumnEditActive Checkboxes
			OnColumnEditActivated(this, new AccessControlLevelEditEventArgs());
			PendingChanges = true;
		}

		/// <summary>
		/// Move the currently selected access level left or right
		/// </summary>
		/// <param name="left"></param>
		public void MoveAccessLevel(bool left)
		{
			if (m_activeLevelId.Equals(Guid.Empty))
				return;

			// Move the access level in table
			AccessLevelsDetailsTable.MoveAccesslevel(m_activeColumnIndex, left);
			DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateColumnMovedEventArgs(AccessLevelNameSelectedForEdit, left));

			PendingChanges = true;
			// The index follows the moved column so later moves and the move-button state use its
			// new position. For example, a column at index 5 moved left is now at index 4.
			m_activeColumnIndex = m_activeColumnIndex + (left ? -1 : 1);
			UpdateMoveableStatus();
		}

		/// <summary>
		/// Rename the selected Access Level
		/// </summary>
		/// <param name="name"></param>
		public void RenameAccessLevel(string name)
		{
			if (String.IsNullOrWhiteSpace(name))
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs("Cannot rename Access Level to a blank name", StatusMessageDuration.Long));
				return;
			}

			// Renaming to the current name does nothing. This check must come before
			// ColumnNameExists, which would otherwise reject the level's own name.
			if (AccessLevelNameSelectedForEdit.Equals(name))
				return;

			if (AccessLevelsDetailsTable.ColumnNameExists(name))
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs("Cannot rename Access Level to the same name as an existing level", StatusMessageDuration.Long));
				return;
			}

			AccessLevelsDetailsTable.RenameAccessLevel(m_activeColumnIndex, name);
			// The old name is still held in AccessLevelNameSelectedForEdit here, so the event
			// carries both names. It must be raised before the name is updated.
			DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateColumnRenamedEventArgs(name, AccessLevelNameSelectedForEdit));

			// Register Name Change
			AccessLevelNameSelectedForEdit = name;
			PendingChanges = true;
		}

		/// <summary>
		/// Resets the column edit active checkboxes in the table
		/// </summary>
		public void ResetColumnEditActive()
		{
			AccessLevelsDetailsTable?.ResetEditCells(0);
		}

		private Guid LevelGuidForPasswordChecking = Guid.Empty;

		/// <summary>
		/// When switching to a level that is password protected, this call will return false to signal password
		/// required mode.
		/// 
		/// The password is then checked through <see cref="PswdValidationField"/> before the switch proceeds
		/// </summary>
		/// <param name="accessLevelId">The Id of the Access Level requested</param>
		public bool RequestActivation(Guid accessLevelId)
		{
			// Cleared first so a level held from an earlier request is never the one checked by
			// PswdValidationField.
			LevelGuidForPasswordChecking = Guid.Empty;
			if (accessLevelId.Equals(Guid.Empty))
				return true;

			AccessControlLevelValues acLevel = FindAccessLevel(accessLevelId);
			// A password is asked for only when the level is flagged and the stored password is
			// not blank. A flagged level with a blank password switches straight away.
			if (acLevel.RequiresPassword && !string.IsNullOrWhiteSpace(acLevel.Password))
			{
				LevelGuidForPasswordChecking = accessLevelId;
				return false;
			}

			ActivateAccessLevel(acLevel);

			return true;
		}

		/// <summary>
		/// Set new password on level in Data Table
		/// </summary>
		/// <param name="newPassword"></param>
		public void SetAccessLevelPassword(string newPassword)
		{
			if (m_activeLevelId.Equals(Guid.Empty))
				return;

			AccessLevelsDetailsTable.SetNewPassword(m_activeColumnIndex, newPassword);
			PendingChanges = true;
		}

		/// <summary>
		/// Discards the pending changes and shows the last received access levels again
		/// </summary>
		public void UndoPendingChanges()
		{
			// A refresh can't bring back deleted or renamed columns, so those cases rebuild the
			// whole table from the last received levels. A failed refresh also falls back to a
			// rebuild.
			if (AccessLevelsDetailsTable.ColumnDeleted || AccessLevelsDetailsTable.ColumnRenamed)
			{
				UpdateUI(RebuildDataTable, false);
			}
			else if (AccessLevelsDetailsTable.RefreshDataTable(AccessControlLevels, ActiveAccessLevel.ActiveLevelId))
			{
				DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateDataTableLoadedEventArgs());
				PendingChanges = false;
			}
			else
			{
				UpdateUI(RebuildDataTable, false);
			}

			OnColumnEditActivated(this, s_emptyAccessControlLevelEditArgs);
		}

		#endregion

		#region Private Methods

		private void AddAccessLevel(string name)
		{
			if (!LevelCanBeAdded)
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs($"Cannot add Access Level. Maximum number of {MaxAccessLevels} reached", StatusMessageDuration.Long));
				return;
			}

			if (string.IsNullOrWhiteSpace(name))
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs("Cannot add Access Level with a blank name", StatusMessageDuration.Long));
				return;
			}

			if (AccessLevelsDetailsTable.ColumnNameExists(name))
			{
				StatusBar.SendMessage(new ErrorMsgEventArgs("Cannot add Access Level with the same name as an existing level", StatusMessageDuration.Long));
				return;
			}

			AccessLevelsDetailsTable.AddNewAccessLevel(name);
			StatusBar.SendMessage(new StatusMsgEventArgs("Added a new Access Level", StatusMessageDuration.Long));
			DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateColumnAddedEventArgs(name));

			PendingChanges = true;

			// Adding a column changes the column count that LevelCanBeAdded depends on.
			OnPropertyChanged("AccessLevelsDetailsTable");
			OnPropertyChanged("LevelCanBeAdded");
		}

		private void VerifyPasswordAndSwitchToLevel(string password)
		{
			AccessControlLevelValues controlLevel = FindAccessLevel(LevelGuidForPasswordChecking);

			// Ordinal, case-sensitive comparison with the stored password. On success the pending
			// level is cleared so the next entry needs a new request.
			if (controlLevel.Password.Equals(password))
			{
				ActivateAccessLevel(controlLevel);
				LevelGuidForPasswordChecking = Guid.Empty;
			}
			else
				StatusBar.SendMessage(new ErrorMsgEventArgs($"Wrong password supplied. Failed to switch to Access Level {controlLevel.Name}", StatusMessageDuration.Long));
		}

		private void ActivateAccessLevel(AccessControlLevelValues level)
		{
			ActiveAccessLevel.ActivateLevel(level);
			StatusBar.SendMessage(new StatusMsgEventArgs($"Switched to Access Level {level.Name}", StatusMessageDuration.Long));
		}

		/// <summary>
		/// Any feature toggled in the table counts as a pending change.
		/// </summary>
		private void OnFeatureActivated()
		{
			PendingChanges = true;
		}

		private AccessControlLevelValues FindAccessLevel(Guid levelId)
		{
			return AccessControlLevels.FirstOrDefault((v => v.Id.Equals(levelId)));
		}

		private void RebuildDataTable()
		{
			if (AccessLevelsDetailsTable != null)
			{
				AccessLevelsDetailsTable.Clear();
				// Detaches from the old table so it no longer raises edits into this view model.
				AccessLevelsDetailsTable.ColumnEditActivated -= OnColumnEditActivated;
				AccessLevelsDetailsTable.FeatureActivated -= OnFeatureActivated;
			}

			// With no active level view model, the table is built with Guid.Empty as the active
			// level.
			Guid activeLevel = ActiveAccessLevel?.ActiveLevelId ?? Guid.Empty;

			AccessLevelsDetailsTable = new AccessLevelsDetailsTable(AccessControlLevels, activeLevel);
			AccessLevelsDetailsTable.ColumnEditActivated += OnColumnEditActivated;
			AccessLevelsDetailsTable.FeatureActivated += OnFeatureActivated;
			DataTableChanged?.Invoke(this, AccessControlDataTableEventArgs.CreateDataTableLoadedEventArgs());
			// A fresh table built from AccessControlLevels has nothing pending.
			PendingChanges = false;

			SignalAddButtonStatus();
		}

		private void SignalAddButtonStatus()
		{
			OnPropertyChanged("LevelCanBeModified");
			OnPropertyChanged("LevelCanBeAdded");
			OnPropertyChanged("LevelCanBeMovedLeft");
			OnPropertyChanged("LevelCanBeMovedRight");
		}

		/// <summary>
		/// Columns at index 2 or lower never move. Index 3 can move right but not left, so it can't
		/// pass the fixed columns. Right is allowed only when the column is not the last one. For
		/// example, with 6 columns (0 to 5), index 5 can move left only.
		/// </summary>
		private void UpdateMoveableStatus()
		{
			if (m_activeColumnIndex > NonMoveableColumnIndex)
			{
				if (m_activeColumnIndex > MinColumnIndexForMoveLeft)
				{
					LevelCanBeMovedLeft = true;
					LevelCanBeMovedRight = m_activeColumnIndex < AccessLevelsDetailsTable.Columns.Count - 1;
				}
				else
				{
					LevelCanBeMovedLeft = false;
					LevelCanBeMovedRight = m_activeColumnIndex < AccessLevelsDetailsTable.Columns.Count - 1;
				}
			}
			else
			{
				LevelCanBeMovedLeft = false;
				LevelCanBeMovedRight = false;
			}

			OnPropertyChanged("LevelCanBeMovedLeft");
			OnPropertyChanged("LevelCanBeMovedRight");
		}

		private void ChangePasswordFinished()
		{
			// Both entries must match exactly, ordinal and case-sensitive, before the password is
			// written into the table.
			if (string.Equals(m_changeFinishedStoredPasswordEntry, m_changeFinishedConfirmPasswordEntry))
			{
				SetAccessLevelPassword(m_changeFinishedStoredPasswordEntry);
				OnPswdChangeFinished(true);
			}
			else
				OnPswdChangeFinished(false);
		}

		private void OnActiveLevelChanged()
		{
			if (AccessLevelsDetailsTable != null)
			{
				// Leaving the admin level ends table editing, which also discards pending changes.
				if (!ActiveAccessLevel.IsAdminLevelActive)
					TableEditActive = false;

				AccessLevelsDetailsTable.SetActiveColumn(ActiveAccessLevel.ActiveLevelId);
			}
		}

		private void OnColumnEditActivated(object sender, AccessControlLevelEditEventArgs e)
		{
			if (e.IsColumnEditSelected)
			{
				m_activeLevelId = e.AccessControlLevelGuid;
				AccessLevelNameSelectedForEdit = e.AccessControlLevelName;
				m_activeColumnIndex = e.AccessControlLevelColumnIndex;
			}
			else
			{
				m_activeLevelId = Guid.Empty;
				AccessLevelNameSelectedForEdit = string.Empty;
				m_activeColumnIndex = -1;
			}

			UpdateMoveableStatus();

			OnPropertyChanged("LevelCanBeModified");
			OnPropertyChanged("LevelCanBeAdded");
			ColumnEditActive = e.IsColumnEditSelected;
			
		}
		#endregion

		#region IAssignerControl
		public void LoadInScope(AssignerScope assignerScope)
		{
			// Keys get the prefix, for example "AccessControl.AccessControlLevels".
			assignerScope.Extend("AccessControl.").BuildAssignerControls(
				new Dictionary<IBuildsAssignerControl, string>
				{
					{this, "AccessControlLevels"},
					{ActiveAccessLevel, "CurrentAccessLevel"}
				});
		}

		protected override void HandleDisplay(ValueEventArgs valueEventArgs)
		{
			if (valueEventArgs is AccessControlLevelEventArgs acLevel)
			{
				AccessControlLevels = acLevel.AccessControlLevels;
				UpdateUI(RebuildDataTable, false);
				// New data from the assigner drops any column selection left from the old table.
				OnColumnEditActivated(this, new AccessControlLevelEditEventArgs());
			}
		}

		public void MakeInitialAssignments()
		{
			Singleton<GroupManager>.Instance.Assign(AssignerConfig.AccessControlSetupGroup.TopLevelControlGroupId, AssignerConfig.AccessControlSetupGroup.TopLevelFunctionGroupId);
		}

		#endregion IAssignerControl
	}
}
