/*
 * Declares the I/O setup layout as two matching trees, one of control groups and one of function
 * groups, built by the GroupBuilder overrides BuildControlGroups and BuildFunctionGroups. Each
 * override creates a top-level group under a fixed public id and attaches sub-groups for DSP
 * redundancy status, Blacklight cards and ports, global I/O and the backup surface. It then
 * attaches per-rank card groups and finally builds the Dante HC address groups. Most sub-groups
 * repeat for every RedundancyRank name and every regular number that AssignerRegularityHelper
 * reports, with ids made rank-specific through FkPath. Most static id tables are read by both a
 * control builder and its function counterpart, so editing one entry changes both trees.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	public class IoSetupGroups : GroupBuilder
	{
		public IoSetupGroups()
		{

		}

		/// <summary>
		/// Public so other code can refer to the I/O setup control tree by id; BuildControlGroups
		/// uses it for the top-level group.
		/// </summary>
		public static readonly ControlGroupId IoSetupControlGroupId = new ControlGroupId("IoSetupControls", AssignerRegularity.AssignerConfig, 1, 0);

		/// <summary>
		/// Function-side counterpart of IoSetupControlGroupId, used for the top-level group in
		/// BuildFunctionGroups.
		/// </summary>
		public static readonly FunctionGroupId IoSetupFunctionGroupId = new FunctionGroupId("IoSetupFunctions", AssignerRegularity.AssignerConfig, 1, 0);

		/// <summary>
		/// One id for all ranks: the Dante HC control trees get one id per rank from
		/// GetDanteHcAddressesControlGroupId, but the function tree is built once under this id.
		/// </summary>
		public static readonly FunctionGroupId IoSetupDanteHcAddressesFunctionGroupId = new FunctionGroupId("DanteHcIpAddressesFunctions", AssignerRegularity.AssignerConfig, 1, 0);

		/// <summary>
		/// Read by BlacklightCardControls and BlacklightCardFunctions; each entry becomes a
		/// rank-prefixed id such as MainDspCore.BlacklightDeviceType.
		/// </summary>
		private static readonly string[] _blCardIds = { "BlacklightDeviceType", "ConfiguredBlacklightDeviceType" };

		/// <summary>
		/// The port builders add each id once for port 0 and once for port 1, so these two ids give
		/// four entries per group.
		/// </summary>
		private static readonly string[] _portIds = { "BlacklightPortSignalLock", "BlacklightPortRedundancy" };

		/// <summary>
		/// The Dante HC control builder prefixes these with the rank through FkPath, while the
		/// function builder adds them as they stand.
		/// </summary>
		private static readonly string[] _dspHcSettingIds = { "DanteHcDeviceIpAddress", "DanteHcDeviceName", "DanteHcDeviceInputVtlCount", "DanteHcDeviceOutputVtlCount" };

		/// <summary>
		/// Four control ids in the same order as the four function ids in _activityFunctionIds,
		/// e.g. Lock stands beside MadiPortSignalLock.
		/// </summary>
		private static readonly string[] _activityIds = { "Lock", "SampleRate", "RedundancyEnabledState", "ActiveRedundantPort" };

		private static readonly string[] _activityFunctionIds = { "MadiPortSignalLock", "PortSampleRate", "PortRedundancyEnabledState", "ActiveRedundantPort" };

		/// <summary>
		/// The trailing space in each prefix separates it from the channel number appended later,
		/// giving "Input Name 1" rather than "Input Name1".
		/// </summary>
		private static readonly string[] _optionIds = { "Input Name ", "Output Name " };

		protected override void BuildControlGroups()
		{
			ControlGroup ioSetupGroup = new ControlGroup(IoSetupControlGroupId, AssignerControlLocation.Client);
			foreach(ControlGroup cGroup in new ControlGroup[] { DspRedundancyControls(), BlacklightCardControls(), BlacklightPortControls(), GlobalIoControls(), BackupSurfaceControls() })
			{
				ioSetupGroup.AddControlGroup(cGroup);
			}
			// CardControlGroups is an iterator, so its card groups are only constructed when
			// Flatten enumerates it here; enumerating it again would build a fresh set.
			foreach(ControlGroup cGroup in Enumerables.Flatten(CardControlGroups()))
			{
				ioSetupGroup.AddControlGroup(cGroup);
			}
			// Each rank gets its own Dante HC address control tree under the id from
			// GetDanteHcAddressesControlGroupId; these trees are not added to ioSetupGroup.
			BuildDanteHcAddressControls(RedundancyRank.Main);
			BuildDanteHcAddressControls(RedundancyRank.Backup);
		}

		protected override void BuildFunctionGroups()
		{
			FunctionGroup ioSetupGroup = new FunctionGroup(IoSetupFunctionGroupId);
			foreach(FunctionGroup fGroup in new FunctionGroup[] { DspRedundancyFunctions(), BlacklightCardFunctions(), BlacklightPortFunctions(), GlobalIoFunctions(), BackupSurfaceFunctions() })
			{
				ioSetupGroup.AddFunctionGroup(fGroup);
			}
			foreach(FunctionGroup fGroup in Enumerables.Flatten(CardFunctionGroups()))
			{
				ioSetupGroup.AddFunctionGroup(fGroup);
			}
			// Builds a single Dante HC function tree covering all ranks, unlike the control side
			// above, which calls its builder once per rank.
			BuildDanteHcAddressFunctions();
		}

		static ControlGroup DspRedundancyControls()
		{
			ControlGroup dspRedControlGroup = new ControlGroup("DspRedundancyControls", AssignerRegularity.Assigner, 0, 0, AssignerControlLocation.Client);
			// Control names carry a DSP engine number from GetDanteHcAddressesControlGroupId's
			// sibling GetDspEngineNumberFromRank, e.g. Engine{n}ConnectedStatusCtrl, while
			// DspRedundancyFunctions names its functions by rank name instead.
			foreach(int engine in Enum.GetValues(typeof(RedundancyRank)).Cast<RedundancyRank>().Select(rank => rank.GetDspEngineNumberFromRank()))
			{
				dspRedControlGroup
				.AddControl("Engine" + engine + "ConnectedStatusCtrl")
				.AddControl("Engine" + engine + "ConfiguredStatusCtrl")
				.AddControl("Engine" + engine + "HasErrorsStatusCtrl")
				.AddControl("Engine" + engine + "ActiveStatusCtrl");
			}
			return dspRedControlGroup;
		}

		// ------------- Client functions --------------

		static FunctionGroup DspRedundancyFunctions()
		{
			FunctionGroup dspRedFunctionGroup = new FunctionGroup("DspRedundancyFunctions", AssignerRegularity.AssignerConfig, 0, 0);
			// Enum values come back boxed as object; string concatenation calls ToString, which
			// yields the member name, so Main gives MainDspConnected.
			foreach(object dspCore in Enum.GetValues(typeof(RedundancyRank)))
			{
				dspRedFunctionGroup
				.AddFunction(dspCore + "DspConnected", funcLoc: AssignerFunctionLocation.Both)
				.AddFunction(dspCore + "DspConfigured", funcLoc: AssignerFunctionLocation.Both)
				.AddFunction(dspCore + "DspHasErrors", funcLoc: AssignerFunctionLocation.Both)
				.AddFunction(dspCore + "DspActive", funcLoc: AssignerFunctionLocation.Both);
			}
			return dspRedFunctionGroup;
		}

		/// <summary>
		/// Builds rank-specific ids and group names: FkPath("Main", "HcSplitMode") gives
		/// "MainDspCore.HcSplitMode".
		/// </summary>
		private static string FkPath(string rankName, string id) => $"{rankName}DspCore.{id}";

		// ------------ Control functions ------------

		static ControlGroup BlacklightCardControls()
		{
			ControlGroup cardIdsCGroup = new ControlGroup(new ControlGroupId("BlacklightCardsControlGroups", AssignerRegularity.AssignerConfig, 0, 0), AssignerControlLocation.Client);

			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				// One group per Client regular, all named {rank}CardControls and told apart by the
				// regular passed to the constructor; each is attached to the parent before its
				// controls are added.
				foreach(ControlGroup cardCGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
					.Select(regular => new ControlGroup($"{rankName}CardControls", AssignerRegularity.Client, regular, 0, AssignerControlLocation.Client)))
				{
					cardIdsCGroup.AddControlGroup(cardCGroup);
					foreach(string cardId in _blCardIds)
					{
						cardCGroup.AddControl(FkPath(rankName, cardId));
					}
					// HcSplitMode follows the two card ids, so each group holds three controls.
					cardCGroup.AddControl(FkPath(rankName, "HcSplitMode"));
				}
			}
			return cardIdsCGroup;
		}

		// ------------- Client functions --------------

		static FunctionGroup BlacklightCardFunctions()
		{
			FunctionGroup cardIdsFGroup = new FunctionGroup(new FunctionGroupId("BlacklightCardsGroups", AssignerRegularity.AssignerConfig, 0, 0));

			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				foreach(FunctionGroup cardFGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
					.Select(regular => new FunctionGroup($"{rankName}CardFunctions", AssignerRegularity.Client, regular, 0)))
				{
					cardIdsFGroup.AddFunctionGroup(cardFGroup);
					foreach(string cardId in _blCardIds)
					{
						cardFGroup.AddFunction(FkPath(rankName, cardId), funcLoc: AssignerFunctionLocation.Both);
					}
					// Unlike the two card ids above, HcSplitMode is added here without the rank
					// prefix.
					cardFGroup.AddFunction("HcSplitMode", funcLoc: AssignerFunctionLocation.Both);
				}
			}
			return cardIdsFGroup;
		}

		// ------------ Control functions ------------

		static ControlGroup BlacklightPortControls()
		{
			ControlGroup portIdsCGroup = new ControlGroup(new ControlGroupId("BlacklightPortsControlGroups", AssignerRegularity.AssignerConfig, 0, 0), AssignerControlLocation.Client);

			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				foreach(ControlGroup portCGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
					.Select(regular => new ControlGroup($"{rankName}BlacklightPortControls", AssignerRegularity.Client, regular, 0, AssignerControlLocation.Client)))
				{
					portIdsCGroup.AddControlGroup(portCGroup);
					// Range(0, 2) yields ports 0 and 1, so each group gets 2 ids × 2 ports = 4
					// controls. For example, MainDspCore.BlacklightPortSignalLock appears once per
					// port, and the two entries are told apart by the port argument rather than by
					// the id.
					foreach(int port in Enumerable.Range(0, 2))
					{
						foreach(string portId in _portIds)
						{
							portCGroup.AddControl(FkPath(rankName, portId), port: port);
						}
					}
				}
			}
			return portIdsCGroup;
		}

		// ------------- Client functions --------------

		FunctionGroup BlacklightPortFunctions()
		{
			FunctionGroup portIdsFGroup = new FunctionGroup(new FunctionGroupId("BlacklightPortsFunctionGroups", AssignerRegularity.AssignerConfig, 0, 0));

			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				foreach(FunctionGroup portFGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
					.Select(regular => new FunctionGroup($"{rankName}BlacklightPortFunctions", AssignerRegularity.Client, regular, 0)))
				{
					portIdsFGroup.AddFunctionGroup(portFGroup);
					// Same two-port loop as BlacklightPortControls, so the function ids and ports
					// line up with the control side.
					foreach(int port in Enumerable.Range(0, 2))
					{
						foreach(string portId in _portIds)
						{
							portFGroup.AddFunction(FkPath(rankName, portId), port: port, funcLoc: AssignerFunctionLocation.Both);
						}
					}
				}
			}
			return portIdsFGroup;
		}

		// ------------ Control functions ------------

		static ControlGroup GlobalIoControls()
		{
			// A single group under AssignerRegularity.Assigner, not repeated per rank or per
			// regular.
			ControlGroup globalIoControls = new ControlGroup(new ControlGroupId("GlobalIOControlGroup", AssignerRegularity.Assigner, 0, 0), AssignerControlLocation.Client);
			globalIoControls
			.AddControl("IsGlobalRedundancyEnabled")
			.AddControl("IsLocalIoFitted")
			.AddControl("SwitchTEngine")
			.AddControl("MainDspMainPsuCtrl")
			.AddControl("MainDspBackupPsuCtrl")
			.AddControl("BackupDspMainPsuCtrl")
			.AddControl("BackupDspBackupPsuCtrl");
			return globalIoControls;
		}

		static ControlGroup BackupSurfaceControls()
		{
			// Like GlobalIoControls, a single fixed group of four controls, not repeated per rank
			// or per regular.
			ControlGroup backupSurfaceControls = new ControlGroup(new ControlGroupId("BackupSurfaceControlGroup", AssignerRegularity.Assigner, 0, 0), AssignerControlLocation.Client);
			backupSurfaceControls
			.AddControl("SelectMainSurface")
			.AddControl("SelectBackupSurface")
			.AddControl("TakeActiveControl")
			.AddControl("ReleaseActiveControl");
			return backupSurfaceControls;
		}

		// ------------- Client functions --------------

		static FunctionGroup GlobalIoFunctions()
		{
			// Seven functions, listed in the same order as the seven controls of GlobalIoControls.
			FunctionGroup globalIoFGroup = new FunctionGroup(new FunctionGroupId("GlobalIOFunctionGroup", AssignerRegularity.AssignerConfig, 0, 0));
			globalIoFGroup
			.AddFunction("GlobalRedundancyEnabledState", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("LocalIoFitted", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("ToggleActiveDsp", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("MainDspMainPsu", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("MainDspBackupPsu", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("BackupDspMainPsu", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("BackupDspBackupPsu", funcLoc: AssignerFunctionLocation.Both);
			return globalIoFGroup;
		}

		static FunctionGroup BackupSurfaceFunctions()
		{
			FunctionGroup backupSurfaceFGroup = new FunctionGroup(new FunctionGroupId("BackupSurfaceFunctionGroup", AssignerRegularity.AssignerConfig, 0, 0));
			// The SwitchOn. and SwitchOff. prefixes are part of the literal id; FkPath is not
			// applied in this group.
			backupSurfaceFGroup
			.AddFunction("AudioServerRedundancyRankMain", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("AudioServerRedundancyRankBackup", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("SwitchOn.DspConnectionPermitted", funcLoc: AssignerFunctionLocation.Both)
			.AddFunction("SwitchOff.DspConnectionPermitted", funcLoc: AssignerFunctionLocation.Both);
			return backupSurfaceFGroup;
		}

		// --------------- Dante HC Device Control Groups ---------------

		public static ControlGroupId GetDanteHcAddressesControlGroupId(RedundancyRank dspCoreRank) => new ControlGroupId(FkPath(dspCoreRank.ToString(), "DanteHcIpAddressesControls"), AssignerRegularity.AssignerConfig, 1, 0);

		void BuildDanteHcAddressControls(RedundancyRank dspCoreRank)
		{
			ControlGroup danteHcModeAdjustCGroup = new ControlGroup(GetDanteHcAddressesControlGroupId(dspCoreRank), AssignerControlLocation.Client);
			string rankName = dspCoreRank.ToString();

			// One sub-group per Client regular, each holding the four _dspHcSettingIds as
			// rank-prefixed controls, e.g. MainDspCore.DanteHcDeviceIpAddress.
			foreach(ControlGroup hcAddressingSettingsCGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
				.Select(regular => new ControlGroup($"{rankName}DanteHcAddressControls", AssignerRegularity.Client, regular, 0, AssignerControlLocation.Client)))
			{
				danteHcModeAdjustCGroup.AddControlGroup(hcAddressingSettingsCGroup);
				foreach(string settingId in _dspHcSettingIds)
				{
					hcAddressingSettingsCGroup.AddControl(FkPath(rankName, settingId));
				}
			}
		}

		// ------------- Client functions --------------

		void BuildDanteHcAddressFunctions()
		{
			FunctionGroup danteHcFGroup = new FunctionGroup(IoSetupDanteHcAddressesFunctionGroupId);

			// One sub-group per Client regular, holding the four setting ids without any rank
			// prefix.
			foreach(FunctionGroup danteHcAddressFGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Client)
				.Select(regular => new FunctionGroup("DanteHcAddressFunctions", AssignerRegularity.Client, regular, 0)))
			{
				danteHcFGroup.AddFunctionGroup(danteHcAddressFGroup);
				foreach(string dspHcIoId in _dspHcSettingIds)
				{
					danteHcAddressFGroup.AddFunction(dspHcIoId, funcLoc: AssignerFunctionLocation.Both);
				}
			}
		}

		// -------------- Shared Control Groups ---------------

		static IEnumerable<ControlGroup> CardControlGroups()
		{
			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				// Card groups repeat over the ClientCard regulars, unlike the Blacklight groups,
				// which repeat over Client regulars.
				foreach(int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.ClientCard))
				{
					// Each yielded top group has two children: PortConfig, holding the four
					// activity controls, and the CardParams group that AddCardParamsControls adds.
					ControlGroup topGroup = new ControlGroup(FkPath(rankName, "EffectsLoopControls"), AssignerRegularity.ClientCard, regular, 0, AssignerControlLocation.Client);
					ControlGroup bottomGroup = new ControlGroup(FkPath(rankName, "PortConfig"), AssignerRegularity.ClientCard, regular, 0, AssignerControlLocation.Client);
					topGroup.AddControlGroup(bottomGroup);
					AddPortActivityControls(bottomGroup, rankName);
					AddCardParamsControls(topGroup, rankName);
					yield return topGroup;
				}
			}
		}

		// --------------- Shared Function Groups ------------------

		static IEnumerable<FunctionGroup> CardFunctionGroups()
		{
			foreach(string rankName in Enum.GetNames(typeof(RedundancyRank)))
			{
				foreach(int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.ClientCard))
				{
					// Function-side mirror of CardControlGroups: each top group holds a PortConfig
					// group with the activity functions and a CardParams group.
					FunctionGroup topGroup = new FunctionGroup(FkPath(rankName, "CardFunctions"), AssignerRegularity.ClientCard, regular, 0);
					FunctionGroup bottomGroup = new FunctionGroup(FkPath(rankName, "PortConfig"), AssignerRegularity.ClientCard, regular, 1);
					topGroup.AddFunctionGroup(bottomGroup);
					AddPortActivityFunctions(bottomGroup, rankName);
					FunctionGroup cardParamsFGroup = new FunctionGroup(FkPath(rankName, CardParamsId), AssignerRegularity.ClientCard, regular, 0);
					topGroup.AddFunctionGroup(cardParamsFGroup);
					// The function-side CardParams group holds only NoFunctionId, while its
					// control counterpart holds ParamDisplay.
					cardParamsFGroup.AddFunction(NoFunctionId);
					yield return topGroup;
				}
			}
		}

		// ------------ Control functions ------------

		static void AddPortActivityControls(ControlGroup group, string rankName)
		{
			foreach(string activityId in _activityIds)
			{
				// Each id is rank-prefixed, e.g. MainDspCore.SampleRate.
				group.AddControl(FkPath(rankName, activityId));
			}
		}

		// ------------- Client functions --------------

		static void AddPortActivityFunctions(FunctionGroup group, string rankName)
		{
			foreach(string fkId in _activityFunctionIds)
			{
				// The function ids differ from the control ids at the same position, e.g.
				// MainDspCore.MadiPortSignalLock beside the control MainDspCore.Lock.
				group.AddFunction(FkPath(rankName, fkId), funcLoc: AssignerFunctionLocation.Both);
			}
		}

		// ------------ Control functions ------------

		static void AddChannelNameControls(ControlGroup group, string rankName)
		{
			// Yields "Input Name 1" to "Input Name 64", then "Output Name 1" to "Output Name 64",
			// 128 in all; each is rank-prefixed, e.g. MainDspCore.Input Name 1.
			foreach(string channelName in _optionIds.SelectMany(prefix => Enumerable.Range(1, CardParamsMaxChannels).Select(channel => prefix + channel)))
			{
				group.AddControl(FkPath(rankName, channelName));
			}
		}

		// ------------- Client functions --------------

		static void AddChannelNameFunctions(FunctionGroup group)
		{
			foreach(string channelName in _optionIds.SelectMany(prefix => Enumerable.Range(1, CardParamsMaxChannels).Select(channel => prefix + channel)))
			{
				// Same 128 names as the control side, added without a rank prefix.
				group.AddFunction(channelName, funcLoc: AssignerFunctionLocation.Both);
			}
		}

		// ------------ Control functions ------------

		static void AddRouteNameControls(ControlGroup group, string rankName)
		{
			// A space is appended to each constant before numbering, giving "Input Route Names 1"
			// to "Input Route Names 64", then the output names, 128 controls in all.
			foreach(string routeName in new[] { InputRouteNames, OutputRouteNames }.Select(name => name + " ").SelectMany(prefix => Enumerable.Range(1, CardParamsMaxChannels).Select(channel => prefix + channel)))
			{
				group.AddControl(FkPath(rankName, routeName));
			}
		}

		// ------------- Client functions --------------

		static void AddRouteNameFunctions(FunctionGroup group)
		{
			foreach(string routeName in new[] { InputRouteNames, OutputRouteNames }.Select(name => name + " ").SelectMany(prefix => Enumerable.Range(1, CardParamsMaxChannels).Select(channel => prefix + channel)))
			{
				// Same route names as AddRouteNameControls, with no rank prefix.
				group.AddFunction(routeName, funcLoc: AssignerFunctionLocation.Both);
			}
		}

		// -------------- Shared groups -------------

		const AssignerRegularity ValidCardRegularity = AssignerRegularity.Client;

		/// <summary>
		/// Upper bound for the channel and route name helpers; each extra channel adds two names to
		/// each helper's output.
		/// </summary>
		const int CardParamsMaxChannels = 64;

		/// <summary>
		/// Shared by the control and function builders, so both CardParams groups are named
		/// {rank}DspCore.CardParams.
		/// </summary>
		const string CardParamsId = "CardParams";

		const string InputRouteNames = "Input Route Names";

		const string OutputRouteNames = "Output Route Names";

		const int NumPorts = 2;

		static void AddCardParamsControls(ControlGroup group, string rankName)
		{
			// Copies the parent's regularity and regular, so the CardParams group is indexed like
			// the EffectsLoopControls group that holds it.
			ControlGroup cardParamsCGroup = new ControlGroup(FkPath(rankName, CardParamsId),
				group.Id.Regularity, group.Id.Regular, 0, AssignerControlLocation.Client);
			group.AddControlGroup(cardParamsCGroup);
			cardParamsCGroup.AddControl(FkPath(rankName, "ParamDisplay"));
		}
	}
}
