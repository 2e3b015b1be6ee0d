/*
 * Represents an event destination that targets a network function picked from a menu, with a
 * display name, an option and an ignore-regular flag. A static list, built once from Options
 * flags, decides which function regularities let the user choose a regular number. For those
 * regularities, setting FunctionId clears PathName and assigns a path-label lookup to a control
 * shared per routing id, and that control's DisplayChanged handler writes PathName back. Each
 * SendNewSettings method builds a complete settings args from current values with one field
 * replaced and passes it to the committer; local values change only through UpdateFromEventArgs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
	public class FunctionEventDestinationSettings : EventDestinationSettings, IFunctionEventModuleSettings
	{
		/// <summary>
		/// Filled once by the static constructor and searched by IsSpecifiableRegularity and
		/// SetPathNameAndUpdatePathFilter.
		/// </summary>
		private static readonly List<AssignerRegularity> s_specifiableRegularities;

		/// <summary>
		/// Shared by all instances, and no entry is removed here; instances with the same event and
		/// module routing ids use one control.
		/// </summary>
		private static Dictionary<ControlId, EventAssignerControl> s_pathNameControls;

		private NetworkFunctionId m_functionId;

		private string m_displayName;

		private FunctionDestinationOption m_option;

		private bool m_ignoreRegular;

		private string m_pathName;

		/// <summary>
		/// Set once the handler is attached, so later FunctionId changes do not attach it again.
		/// </summary>
		private bool m_pathNameHandlerEnabled;

		public NetworkFunctionId FunctionId
		{
			get
			{
				return this.m_functionId;
			}
			set
			{
				// A null value is ignored, so once set, FunctionId never goes back to null;
				// SetPathNameAndUpdatePathFilter relies on this when it reads its members.
				if (value != null && !value.Equals(this.m_functionId))
				{
					this.m_functionId = value;
					this.OnPropertyChanged("FunctionId");
					// CanSpecifyRegular is derived from FunctionId, so it is re-notified with it.
					this.OnPropertyChanged("CanSpecifyRegular");
					this.SetPathNameAndUpdatePathFilter();
				}
			}
		}

		public bool CanSpecifyRegular
		{
			get
			{
				// False while FunctionId is null.
				return this.IsSpecifiableRegularity(this.FunctionId);
			}
		}

		static FunctionEventDestinationSettings()
		{
			// The Options flags are read only here, at type initialization, so later changes to
			// them do not alter the list. Four regularities are always present (kRotary, kOnLamp,
			// kMeter, kRgbLed); HasDryPaths adds four more, and each of the other five flags adds
			// one, for at most 13 entries.
			FunctionEventDestinationSettings.s_specifiableRegularities = new AssignerRegularity[]
			{
				AssignerRegularity.kRotary
			}.Concat(Options.Options.HasDryPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kHugeFader
			} : Enumerable.Empty<AssignerRegularity>()).Concat(new AssignerRegularity[]
			{
				AssignerRegularity.kOnLamp
			}).Concat(Options.Options.HasDryPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kPanDisplayStd
			} : Enumerable.Empty<AssignerRegularity>()).Concat(new AssignerRegularity[]
			{
				AssignerRegularity.kMeter
			}).Concat(Options.Options.HasDryPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kPanDisplayCompact
			} : Enumerable.Empty<AssignerRegularity>()).Concat(new AssignerRegularity[]
			{
				AssignerRegularity.kRgbLed
			}).Concat(Options.Options.HasDryPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kPanDisplayCompact3D
			} : Enumerable.Empty<AssignerRegularity>()).Concat(Options.Options.HasMatrices ? new AssignerRegularity[]
			{
				AssignerRegularity.kAuxSendMatrixMember
			} : Enumerable.Empty<AssignerRegularity>()).Concat(Options.Options.HasTalkbackPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kMenu
			} : Enumerable.Empty<AssignerRegularity>()).Concat(Options.Options.HasSoloBussesAndChans ? new AssignerRegularity[]
			{
				AssignerRegularity.kSoloTarget
			} : Enumerable.Empty<AssignerRegularity>()).Concat(Options.Options.HasTrackBusPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kHdFaderFollowerDisplay
			} : Enumerable.Empty<AssignerRegularity>()).Concat(Options.Options.HasMixMinusPaths ? new AssignerRegularity[]
			{
				AssignerRegularity.kTalentLabel
			} : Enumerable.Empty<AssignerRegularity>()).ToList<AssignerRegularity>();
			FunctionEventDestinationSettings.s_pathNameControls = new Dictionary<ControlId, EventAssignerControl>();
		}

		public string DisplayName
		{
			get
			{
				return this.m_displayName;
			}
			set
			{
				// A null value is ignored, so DisplayName keeps its last text.
				if (value != null && !value.Equals(this.m_displayName))
				{
					this.m_displayName = value;
					this.OnPropertyChanged("DisplayName");
				}
			}
		}

		public FunctionDestinationOption Option
		{
			get
			{
				return this.m_option;
			}
			set
			{
				if (value != this.m_option)
				{
					this.m_option = value;
					this.OnPropertyChanged("Option");
				}
			}
		}

		public bool IgnoreRegular
		{
			get
			{
				return this.m_ignoreRegular;
			}
			set
			{
				if (value != this.m_ignoreRegular)
				{
					this.m_ignoreRegular = value;
					this.OnPropertyChanged("IgnoreRegular");
				}
			}
		}

		public string PathName
		{
			get
			{
				return this.m_pathName;
			}
			set
			{
				// A null current name always takes the new value, so the first assignment notifies
				// even when the value is also null.
				if (this.m_pathName == null || !this.m_pathName.Equals(value))
				{
					this.m_pathName = value;
					this.OnPropertyChanged("PathName");
				}
			}
		}

		public FunctionEventDestinationSettings()
		{
		}

		/// <summary>
		/// The result depends on the Options flags as they were when the type was initialized.
		/// </summary>
		public bool IsSpecifiableRegularity(AssignerRegularity regularity)
		{
			return FunctionEventDestinationSettings.s_specifiableRegularities.Contains(regularity);
		}

		public bool IsSpecifiableRegularity(FunctionId functionId)
		{
			// A null function id counts as not specifiable.
			return functionId != null && this.IsSpecifiableRegularity(functionId.Regularity);
		}

		private void SetPathNameAndUpdatePathFilter()
		{
			// Cleared first; it stays empty unless the regularity is in the list, the regular is
			// above zero, and the control then reports a name.
			this.PathName = "";
			// The key varies only with the routing ids, which the base UpdateFromEventArgs sets
			// before FunctionId changes.
			ControlId controlId = new ControlId("FunctionDestinatinationPathName", AssignerRegularity.kInvalid, this.EventRoutingId, this.ModuleRoutingId);
			if (!FunctionEventDestinationSettings.s_pathNameControls.ContainsKey(controlId))
			{
				FunctionEventDestinationSettings.s_pathNameControls[controlId] = new EventAssignerControl(controlId);
			}
			if (!this.m_pathNameHandlerEnabled)
			{
				FunctionEventDestinationSettings.s_pathNameControls[controlId].DisplayChanged += new EventHandler<ValueEventArgs>(this.SetPathNameFromAssigner);
				this.m_pathNameHandlerEnabled = true;
			}
			// FunctionId is non-null here because the setter calls this only after storing a
			// non-null value. Example: a kMeter function with regular 5 gets a PathLabel lookup at
			// regular 5, while regular 0 or an unlisted regularity leaves PathName empty.
			if (FunctionEventDestinationSettings.s_specifiableRegularities.Contains(this.FunctionId.Regularity) && this.FunctionId.Regular > 0)
			{
				FunctionId id = new FunctionId("PathLabel", this.FunctionId.Regularity, this.FunctionId.Regular, 0);
				Assigner.TheAssigner.AssignById(controlId, AssignerControlLocation.kMainArea, id, AssignerFunctionLocation.kValueProvider);
				// Refreshing after the assignment lets DisplayChanged, if raised, carry the new
				// path's name to SetPathNameFromAssigner.
				FunctionEventDestinationSettings.s_pathNameControls[controlId].RefreshDisplay();
			}
		}

		private void SetPathNameFromAssigner(object sender, ValueEventArgs e)
		{
			// Only NameDisplayValueEventArgs carry a name; other display values leave PathName as
			// it is.
			NameDisplayValueEventArgs nameDisplayValueEventArgs = e as NameDisplayValueEventArgs;
			if (nameDisplayValueEventArgs != null)
			{
				this.PathName = nameDisplayValueEventArgs.LongName;
			}
		}

		public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			return eventArgs is FunctionEventDestinationSettingsValueEventArgs;
		}

		public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
		{
			// The base runs first so the control key uses the new routing ids; a null FunctionId
			// or DisplayName in the args leaves the current value in place.
			base.UpdateFromEventArgs(eventArgs);
			FunctionEventDestinationSettingsValueEventArgs functionEventDestinationSettingsValueEventArgs = eventArgs as FunctionEventDestinationSettingsValueEventArgs;
			if (functionEventDestinationSettingsValueEventArgs != null)
			{
				this.FunctionId = functionEventDestinationSettingsValueEventArgs.FunctionId;
				this.DisplayName = functionEventDestinationSettingsValueEventArgs.DisplayName;
				this.Option = functionEventDestinationSettingsValueEventArgs.Option;
				this.IgnoreRegular = functionEventDestinationSettingsValueEventArgs.IgnoreRegular;
			}
		}

		public IEnumerable<MenuListNode> AssembleFunctionsMenu()
		{
			// Delegates entirely to the shared MenuListsManager instance; this class adds no
			// filtering.
			return Singleton<MenuListsManager>.Instance.AssembleEventDestinationMenu();
		}

		public void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode)
		{
			string displayName;
			// A null node clears the destination: an empty display name and a null function id are
			// sent.
			if (funcNode == null)
			{
				displayName = "";
			}
			else if (this.IsSpecifiableRegularity(funcNode.Item.GetFunctionId()))
			{
				// Functions with a specifiable regularity send only the plain DisplayName, with no
				// context.
				displayName = funcNode.Item.DisplayName;
			}
			else
			{
				// Otherwise the context is prefixed when present, and DisplayNameWithContext is
				// preferred over DisplayName. For example, context "Ch 1" with an empty
				// DisplayNameWithContext and DisplayName "Gain" gives "Ch 1: Gain", and with no
				// context the name stands alone.
				displayName = ((string.IsNullOrEmpty(funcNode.Item.ContextDisplay) ? string.Empty : (funcNode.Item.ContextDisplay + ": ")) + (string.IsNullOrEmpty(funcNode.Item.DisplayNameWithContext) ? funcNode.Item.DisplayName : funcNode.Item.DisplayNameWithContext));
			}
			FunctionEventDestinationSettingsValueEventArgs eventArgs = new FunctionEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, this.IsEnabled, this.State, (funcNode != null) ? funcNode.Item.GetFunctionId() : null, displayName, this.Option, this.IgnoreRegular);
			// With no committer set, the settings are dropped.
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}

		public void SendNewSettingsFromTogglingIgnoreRegular()
		{
			// Sends the flipped flag; m_ignoreRegular is unchanged until UpdateFromEventArgs
			// applies new args.
			FunctionEventDestinationSettingsValueEventArgs eventArgs = new FunctionEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, this.IsEnabled, this.State, this.FunctionId, this.DisplayName, this.Option, !this.IgnoreRegular);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}

		public void SendNewSettingsFromNewRegular(int newRegular)
		{
			// Copies the name, regularity, index and location and replaces only the regular;
			// FunctionId must already be set, because its members are read directly.
			NetworkFunctionId newFunction = new NetworkFunctionId(this.FunctionId.Name, this.FunctionId.Regularity, newRegular, this.FunctionId.Index, this.FunctionId.Location);
			FunctionEventDestinationSettingsValueEventArgs eventArgs = new FunctionEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, this.IsEnabled, this.State, newFunction, this.DisplayName, this.Option, this.IgnoreRegular);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}

		public void SendNewSettingsFromNewOption(FunctionDestinationOption option)
		{
			// Only the option differs from the current values; Option itself changes later through
			// UpdateFromEventArgs.
			FunctionEventDestinationSettingsValueEventArgs eventArgs = new FunctionEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, this.IsEnabled, this.State, this.FunctionId, this.DisplayName, option, this.IgnoreRegular);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}

		public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
		{
			// IsEnabled in the snapshot is the inverse of eventModuleDisabled, and every other
			// field is the current value.
			FunctionEventDestinationSettingsValueEventArgs eventArgs = new FunctionEventDestinationSettingsValueEventArgs(this.EventRoutingId, this.ModuleRoutingId, !eventModuleDisabled, this.State, this.FunctionId, this.DisplayName, this.Option, this.IgnoreRegular);
			if (this.m_settingsCommitter != null)
			{
				this.m_settingsCommitter.CommitEventModuleSettings(eventArgs);
			}
		}
	}
}
