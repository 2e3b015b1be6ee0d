/*
 * Builds the parameter controllers and extra assigner functions for a network IO mic amp input
 * source section. Every function name is the name of a NetIoMicAmpParameterControllerId member,
 * and a caller-supplied delegate turns that name into a FunctionId. BuildParameterControllers
 * makes separate mic and line controllers for gain, compensation point, trim and reset. It then
 * adds combined Gain, compensation point, trim and reset functions that are forwarded to the mic
 * or line variant using the Mode function. Nudge switches, a compensation status LED and a
 * momentary audition function are returned through the out parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AudioServer.ProcessingBlockLib;
using PRIRORA.BroadcastAudioServer.IO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.GenericControl;

// ReSharper disable AssignNullToNotNullAttribute

namespace BroadcastAudioServer
{
    [Export(typeof(IBuildsInputSourceControlSectionParameterControllers))]
    internal sealed class NetIoMicAmpParameterControllerSet : IBuildsInputSourceControlSectionParameterControllers
    {
        /// <summary>
        /// Used by the gain compensation LED as its fallback value, red on, alongside the table
        /// below.
        /// </summary>
        private static readonly LedValueEventArgs DefaultGainCompensationLed = LedValueEventArgs.Create(
            LedStatus.LedVal, LedColourType.RedOn, LedColourType.Off);
        /// <summary>
        /// SortedDictionary keeps the keys ascending, 0 before 1e-6, so the LED table for the
        /// combined trim pairs an exactly zero value with Off and the value just above zero with
        /// green.
        /// </summary>
        private static readonly SortedDictionary<double, LedValueEventArgs> GainCompensationLedValues = 
            new SortedDictionary<double, LedValueEventArgs>
                {
                    { 0, LedValueEventArgs.Off },
                    { 1e-6, 
                      LedValueEventArgs.Create(LedStatus.LedVal, LedColourType.GreenOn, LedColourType.Off) },
                };

        /// <summary>
        /// The enum keys of this map also produce functionNameStems, so the stems come from the
        /// same entries that carry the attribute.
        /// </summary>
        private static readonly Dictionary<NetIoMicAmpParameterControllerId, DisplayAs> displayAsById =
			AttributeHelpers.GetFromEnumEntries<NetIoMicAmpParameterControllerId, DisplayAsAttribute>().
			ToDictionary(e => e.Key, e => e.Value.DisplayAs);

        /// <summary>
        /// Each stem is an enum member name, for example MicGain becomes "MicGain".
        /// </summary>
        private static readonly HashSet<string> functionNameStems =
            new HashSet<string>(displayAsById.Keys.Select(GetFunctionName));

        /// <summary>
        /// Short, medium and long labels for the mic compensation point and trim controllers; the
        /// line arrays below follow the same three-length pattern.
        /// </summary>
        private static readonly string[] micGainCompPointNames = { "MGCP", "Mic Gain Comp Pt", "Mic Gain Compensation Point" };
        private static readonly string[] micGainCompTrimNames = { "MGCT", "Mic Gain Comp Trim", "Mic Gain Compensating Trim" };

        private static readonly string[] lineGainCompPointNames = { "LGCP", "Line Gain Comp Pt", "Line Gain Compensation Point" };
        private static readonly string[] lineGainCompTrimNames = { "LGCT", "Line Gain Comp Trim", "Line Gain Compensating Trim" };

		/// <summary>
		/// Maps each combined function to its mic and line variants, always in mic-then-line order,
		/// which the forwarding index in BuildForwardingFunctions depends on.
		/// </summary>
		private static readonly Dictionary<NetIoMicAmpParameterControllerId, NetIoMicAmpParameterControllerId[]>
			forwardedFunctions =
				new Dictionary<NetIoMicAmpParameterControllerId, NetIoMicAmpParameterControllerId[]>
				{
					{
						NetIoMicAmpParameterControllerId.Gain,
						new[]
						{
							NetIoMicAmpParameterControllerId.MicGain,
							NetIoMicAmpParameterControllerId.LineGain,
						}
					},

					{
						NetIoMicAmpParameterControllerId.GainCompensationPoint,
						new[]
						{
							NetIoMicAmpParameterControllerId.MicGainCompensationPoint,
							NetIoMicAmpParameterControllerId.LineGainCompensationPoint,
						}
					},

					{
						NetIoMicAmpParameterControllerId.GainCompensatingTrim,
						new[]
						{
							NetIoMicAmpParameterControllerId.MicGainCompensatingTrim,
							NetIoMicAmpParameterControllerId.LineGainCompensatingTrim,
						}
					},

					{
						NetIoMicAmpParameterControllerId.ResetGainCompensation,
						new[]
						{
							NetIoMicAmpParameterControllerId.ResetMicGainCompensation,
							NetIoMicAmpParameterControllerId.ResetLineGainCompensation,
						}
					},
				};

        /// <summary>
        /// Using ToString on the enum ties function names directly to member names, so renaming a
        /// member changes the function name that callers and stems see.
        /// </summary>
        private static string GetFunctionName(NetIoMicAmpParameterControllerId id)
        {
            return id.ToString();
        }

        public HashSet<string> FunctionNameStems
        {
            get
            {
                return functionNameStems;
            }
        }

        public string CompensatedGainFunctionName
        {
            get { return GetFunctionName(NetIoMicAmpParameterControllerId.Gain); }
        }

        public string NetIoMicGainFunctionName
        {
			get { return GetFunctionName(NetIoMicAmpParameterControllerId.MicGain); }
        }

        public string NetIoMicGainCompPointFunctionName
        {
            get { return GetFunctionName(NetIoMicAmpParameterControllerId.MicGainCompensationPoint); }
        }

        public string NetIoPadFunctionName
        {
            get { return GetFunctionName(NetIoMicAmpParameterControllerId.Pad); }
        }

        public string NetIoPadAmountFunctionName
        {
            get { return GetFunctionName(NetIoMicAmpParameterControllerId.PadAmount); }
        }

        public string NetIoAutoPadFunctionName
        {
            get { return GetFunctionName(NetIoMicAmpParameterControllerId.AutoPadEngage); }
        }

        /// <summary>
        /// buildId wraps the caller's name-to-id delegate so every controller is keyed by an enum
        /// member. The out array is always assigned before the return.
        /// </summary>
        public ParameterController[] BuildParameterControllers(Func<string, FunctionId> buildIdFromName, AutoSection autoSection, out AssignerFunction[] supplementaryAssignerFunctions)
        {
			var buildId = new Func<NetIoMicAmpParameterControllerId, FunctionId>(id => buildIdFromName(GetFunctionName(id)));
            // Kept in a variable because LocalOwnershipActionAssignerFunction further down needs
            // this same controller instance.
            var localOwnershipParameterController =
                new GroupedLocalOwnershipStateParameterController(
                    buildId(NetIoMicAmpParameterControllerId.LocalOwnership), autoSection);

            // Most controllers take the caller's autoSection, but PadAmount is fixed to
            // AutoSection.Manual. Owner name, clear-attention and the two clip flags take no
            // autoSection. Only the compensation point and trim controllers get explicit label
            // arrays.
            var parameterControllers = new ParameterController[]
                {
                    localOwnershipParameterController,
                    new GroupedOwnerNameParameterController(
                        buildId(NetIoMicAmpParameterControllerId.OwnerName)),

					new DanteLineModeParameterController(
						buildId(NetIoMicAmpParameterControllerId.Mode), autoSection),
					new AutoPadParameterController(
						buildId(NetIoMicAmpParameterControllerId.AutoPadEngage), autoSection),
					new PadParameterController(
						buildId(NetIoMicAmpParameterControllerId.Pad), autoSection),
					new PadAmountParameterController(
						buildId(NetIoMicAmpParameterControllerId.PadAmount), AutoSection.Manual),
					new AttentionParameterController(
						buildId(NetIoMicAmpParameterControllerId.Attention), autoSection),
					new GroupedFloatAnalogueGainParameterController(
						buildId(NetIoMicAmpParameterControllerId.MicGain), autoSection),
					new GroupedFloatAnalogueGainParameterController(
						buildId(NetIoMicAmpParameterControllerId.MicGainCompensationPoint), autoSection, micGainCompPointNames),
					new GroupedFloatAnalogueGainParameterController(
						buildId(NetIoMicAmpParameterControllerId.MicGainCompensatingTrim), autoSection, micGainCompTrimNames),
					new ResetGainCompensationParameterController(
						buildId(NetIoMicAmpParameterControllerId.ResetMicGainCompensation), autoSection),

                    new GroupedFloatAnalogueGainParameterController(
                        buildId(NetIoMicAmpParameterControllerId.LineGain), autoSection),
                    new GroupedFloatAnalogueGainParameterController(
                        buildId(NetIoMicAmpParameterControllerId.LineGainCompensationPoint), autoSection, lineGainCompPointNames),
                    new GroupedFloatAnalogueGainParameterController(
                        buildId(NetIoMicAmpParameterControllerId.LineGainCompensatingTrim), autoSection, lineGainCompTrimNames),
                    new ResetGainCompensationParameterController(
                        buildId(NetIoMicAmpParameterControllerId.ResetLineGainCompensation), autoSection),

					new MuteParameterController(
						buildId(NetIoMicAmpParameterControllerId.Mute), autoSection),
					new LimiterParameterController(
						buildId(NetIoMicAmpParameterControllerId.LimiterIn), autoSection),
					new LockParameterController(
						buildId(NetIoMicAmpParameterControllerId.Lock), autoSection),
					new PhantomPowerParameterController(
						buildId(NetIoMicAmpParameterControllerId.PhantomPower), autoSection),
					new AuditionParameterController(
						buildId(NetIoMicAmpParameterControllerId.Audition), autoSection),

                    new ClearAttentionLedsParameterController(
                        buildId(NetIoMicAmpParameterControllerId.AttentionClearAll)),
                    new LatchedSignalClipFlagParameterController(
                        buildId(NetIoMicAmpParameterControllerId.CompensatedSignalClipFlag)),
                    new LatchedSignalClipFlagParameterController(
                        buildId(NetIoMicAmpParameterControllerId.UncompensatedSignalClipFlag)),
                };

            // ToArray runs the lazy iterator once here, so the assert and the four forwarders are
            // created now, not each time the sequence is enumerated.
            var forwardingFunctions = BuildForwardingFunctions(buildId).ToArray();

            // Both nudge switches act on the combined compensation point, by +3.0 and -3.0. Their
            // names are built by prefixing the id's Name, for example "NudgeIncrement" plus that
            // name.
            var gainCompensationPointId = buildId(NetIoMicAmpParameterControllerId.GainCompensationPoint);
            var gainCompPointNudgeUpSwitch =
                new RealToDeltaSwitch(gainCompensationPointId,
                                      "NudgeIncrement" + gainCompensationPointId.Name,
                                      new[] { "Inc" },
                                      3.0,
                                      AssignerFunctionLocation.Local);

            var gainCompPointNudgeDownSwitch =
                new RealToDeltaSwitch(gainCompensationPointId,
                                      "NudgeDecrement" + gainCompensationPointId.Name,
                                      new[] { "Dec" },
                                      -3.0,
                                      AssignerFunctionLocation.Local);


            var gainCompensatingTrimId = buildId(NetIoMicAmpParameterControllerId.GainCompensatingTrim);
            // The status LED follows the combined trim, not the mic or line trim directly, and
            // maps its value through GainCompensationLedValues.
            var gainCompLedFunction =
                new RealToLed(gainCompensatingTrimId,
                              "LedStatus" + gainCompensatingTrimId.Name,
                              new[] { "GCSt", "Gain Comp Status", "Gain Compensation Status" },
                              GainCompensationLedValues,
                              DefaultGainCompensationLed,
                              AssignerFunctionLocation.Local);

			var audition = buildId(NetIoMicAmpParameterControllerId.Audition);
            var momentaryAudition = buildId(NetIoMicAmpParameterControllerId.MomentaryAudition);

        	// Derives a momentary function from the latched Audition id and names it after the
        	// MomentaryAudition id.
        	var toMomentaryAudition = new LatchToMomentarySwitch(audition, momentaryAudition.Name, false);

            // The forwarders come first, then five fixed functions, so with the four forwarding
            // entries the out array holds nine functions.
            supplementaryAssignerFunctions = forwardingFunctions.Concat(new AssignerFunction[]
                {
                    new LocalOwnershipActionAssignerFunction(
                        buildId(NetIoMicAmpParameterControllerId.LocalOwnershipAction),
                        localOwnershipParameterController),
                    gainCompPointNudgeUpSwitch.SwitchFunction,
                    gainCompPointNudgeDownSwitch.SwitchFunction,
                    gainCompLedFunction.LedFunction,
                    toMomentaryAudition.MomentaryAssignerFunction
                }).ToArray();

            return parameterControllers;
        }

        /// <summary>
        /// Lazy iterator that yields one forwarder per forwardedFunctions entry, and each forwarder
        /// uses the Mode function as its selector.
        /// </summary>
        private static IEnumerable<AssignerFunction> BuildForwardingFunctions(Func<NetIoMicAmpParameterControllerId, FunctionId> buildIdFromName)
        {
            PriroraAssert.Assert(buildIdFromName != null);
            var modeFunctionId = buildIdFromName(NetIoMicAmpParameterControllerId.Mode);

            // Maps a Mode LED value to an index: a LedVal status gives 1 and any other status
            // gives 0. Because the target arrays are mic then line, 0 selects the mic variant and
            // 1 the line variant.
            var valueEventArgsToIndex = new FunctionForwardingAssignerFunction<LedValueEventArgs>.ValueEventArgsToIndex(
                gainStatusValueEventArgs => gainStatusValueEventArgs.LedStatus == LedStatus.LedVal ? 1 : 0);

            foreach (var functionNameSet in forwardedFunctions)
            {
                var functionId = buildIdFromName(functionNameSet.Key);
                // Select keeps the array order, so the mic-then-line index positions carry through
                // to the FunctionIds.
                var functionIds = functionNameSet.Value.Select(buildIdFromName).ToArray();
                yield return new FunctionForwardingAssignerFunction<LedValueEventArgs>(functionId, modeFunctionId, AssignerFunctionLocation.Local, valueEventArgsToIndex, AssignerFunctionLocation.Local, functionIds);
            }

        }
    }
}
