/*
 * Fills a function group for a strip's caption set with a fixed sequence of slots, and maps the
 * two channel view locations to the numbers 1 and 2. Each capability check on the caption set's
 * path regularity adds either named path functions or the same number of placeholders. This keeps
 * the slot count at 22 whatever the path supports, so every later function stays at the same
 * position.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using System;
using System.Globalization;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	/// <summary>
	/// Provides groups for Strip-type controls.
	/// </summary>
	public partial class StripGroups : GroupBuilder
	{
		/// <summary>
		/// Add mappings to the captionSet.
		/// </summary>
		private static void SaveEditor(FunctionGroupId captionSet)
		{
			// Each AddFunction call appends one slot after those already added, so the order of
			// the blocks below fixes each function's index.
			var functionGroup = new FunctionGroup(captionSet);

			// This one regularity value drives every capability check in the method.
			AssignerRegularity regularity = captionSet.Regularity;

			if(PathRegularityConfig.HasMeter(regularity, true))
			{
				functionGroup.AddFunction(
					"Meter",
					assignerFunctionLocation: AssignerFunctionLocation.Path);
			}
			else
			{
				// A single placeholder stands in for the meter so that the automix slots still
				// start at index 1.
				functionGroup.AddFunction(NoFunctionId);
			}

			// Handle AUTOMIX group
			if(PathRegularityConfig.HasAutoMix(regularity))
			{
				functionGroup.AddFunction("AutoMixMemberIn", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("AutoMixMemberAutoGainMeter", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("AutoMixMemberGateGainMeter", assignerFunctionLocation: AssignerFunctionLocation.Path);
			}
			else
			{
				// Three placeholders match the three automix functions, keeping the fader slots at
				// indexes 4 and 5.
				functionGroup.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId);
			}

			// Handle FADER group
			if(PathRegularityConfig.HasFader(regularity))
			{
				functionGroup.AddFunction("FaderGain", assignerFunctionLocation: AssignerFunctionLocation.Path);

				// DAW control paths get LedOffId instead of FaderMute in the second fader slot, so
				// both branches still add two slots.
				if(PathRegularityConfig.IsDawControlPath(regularity))
				{
					functionGroup.AddFunction(LedOffId);
				}
				else
				{
					functionGroup.AddFunction("FaderMute", assignerFunctionLocation: AssignerFunctionLocation.Path);
				}
			}
			else
			{
				// Two placeholders cover FaderGain and its second slot.
				functionGroup.AddFunction(NoFunctionId).AddFunction(NoFunctionId);
			}

			// Handle DYNAMICS group
			if(PathRegularityConfig.HasDynamics(regularity))
			{
				functionGroup.AddFunction("Dynamics1CompDeEsserGainMeter", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics2CompDeEsserGainMeter", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics1DeEsserMode", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics2DeEsserMode", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics1GateStatusMeter", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics1GateIn", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics2GateStatusMeter", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Dynamics2GateIn", assignerFunctionLocation: AssignerFunctionLocation.Path);
			}
			else
			{
				// Eight placeholders match the eight dynamics functions, so the offline slots
				// start at index 14 (1 + 3 + 2 + 8).
				functionGroup.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId);
			}

			// Source select, record return and the three offline status functions take five slots,
			// which are filled with placeholders when the option is absent.
			if(PathRegularityConfig.HasOfflineIoIndicationOption(regularity))
			{
				functionGroup.AddFunction("SourceABSelect", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("RecordReturnActive", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Input A Routed Offline Status", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Input B Routed Offline Status", assignerFunctionLocation: AssignerFunctionLocation.Path)
					.AddFunction("Record Return Routed Offline Status", assignerFunctionLocation: AssignerFunctionLocation.Path);
			}
			else
			{
				functionGroup.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId)
					.AddFunction(NoFunctionId);
			}

			if(PathRegularityConfig.HasPathLiveIndicator(regularity))
			{
				functionGroup.AddFunction("PathIsLive", assignerFunctionLocation: AssignerFunctionLocation.Path);
				functionGroup.AddFunction("PathIsPathLiveSource", assignerFunctionLocation: AssignerFunctionLocation.Path);
			}
			else
			{
				// Two placeholders match the two live functions, one per AddFunction call.
				functionGroup.AddFunction(NoFunctionId);
				functionGroup.AddFunction(NoFunctionId);
			}

			// The last slot is added in every case and uses the ChannelStrip location rather than
			// Path. With 1 + 3 + 2 + 8 + 5 + 2 = 21 slots before it, it always lands at index 21.
			functionGroup.AddFunction("IsMasterSelectedPath", assignerFunctionLocation: AssignerFunctionLocation.ChannelStrip);
		}

		/// <summary>
		/// Maps the channel view locations to 1 and 2; any other location fails the assertion and
		/// then throws.
		/// </summary>
		private static int CloneDialog(AssignerControlLocation location)
		{
			// The switch below checks the same two cases again.
			PriroraAssert.Assert(location == AssignerControlLocation.ChannelView1 || location == AssignerControlLocation.ChannelView2);

			switch (location)
			{
			case AssignerControlLocation.ChannelView1:
				return 1;

			case AssignerControlLocation.ChannelView2:
				return 2;
			}

			// This is reached for any location other than ChannelView1 or ChannelView2, for
			// example when the assertion does not stop execution. The message is formatted with
			// the invariant culture.
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "AssignerControlLocation {0} not currently handled as Channel View location.", location));
		}
	}
}
