/*
 * Builds the parameter controllers and extra assigner functions for a NetIO mic amp input source
 * section, exported through MEF. Each function name is an enum member name from GetFunctionName,
 * and the caller's buildIdFromName turns it into a FunctionId. Mic and line paths get separate
 * controllers. The generic gain, compensation point, trim and reset IDs get no controller; instead
 * each is forwarded to its mic or line counterpart according to the Mode function's LED value.
 * Nudge switches, a status LED, momentary audition and a local-ownership action are then appended
 * to the out array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AudioServer.ProcessingBlockLib;
using PRIRORA.BroadcastAudioServer.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.IONet.GenericControl;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IONet.GenericControl.Annotations;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BroadcastAudioServer
{
   [Export(typeof(IBuildsInputSourceControlSectionParameterControllers))]
   class NetIoMicAmpParameterControllersBuilder : IBuildsInputSourceControlSectionParameterControllers
   {
      /// <summary>
      /// Passed to the compensation-status RealToLed with the threshold table. It holds the same
      /// on/green/off values as the 1E-6 entry but is a separate instance.
      /// </summary>
      private static readonly LedValueEventArgs s_gainCompensationActiveLed = LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.Off);

      /// <summary>
      /// SortedDictionary keeps the keys ascending: 0.0 maps to off and 1E-6 to green-on, so the
      /// table's only boundary lies between those two values.
      /// </summary>
      private static readonly SortedDictionary<double, LedValueEventArgs> s_gainCompensationLedThresholds = new SortedDictionary<double, LedValueEventArgs>
                          {
                              {0.0, LedValueEventArgs.Off},
                              {1E-6, LedValueEventArgs.Create(LedStatus.On, LedColourType.Green, LedColourType.Off)}
                          };

      /// <summary>
      /// Only enum entries that carry DisplayAsAttribute appear here, so only their names become
      /// function-name stems below.
      /// </summary>
      private static readonly Dictionary<NetIoMicAmpParameterControllerId, DisplayAs> s_displayAsDictionary =
          AttributeHelpers.GetFromEnumEntries<NetIoMicAmpParameterControllerId, DisplayAsAttribute>()
                          .ToDictionary(entry => entry.Key, entry => entry.Value.DisplayAs);

      /// <summary>
      /// Static initializers run in textual order, so this must stay below s_displayAsDictionary.
      /// If it were moved above, the dictionary would still be null here and the type initializer
      /// would fail.
      /// </summary>
      private static readonly HashSet<string> s_functionNameStems =
          new HashSet<string>(s_displayAsDictionary.Keys.Select(GetFunctionName));

      /// <summary>
      /// Alternative names from shortest to longest, passed as the extra names argument of
      /// GroupedFloatAnalogueGainParameterController.
      /// </summary>
      private static readonly string[] s_micGainCompPointNames = { "MGCP", "Mic Gain Comp Pt", "Mic Gain Compensation Point" };
      private static readonly string[] s_micGainCompTrimNames = { "MGCT", "Mic Gain Comp Trim", "Mic Gain Compensating Trim" };

      private static readonly string[] s_lineGainCompPointNames = { "LGCP", "Line Gain Comp Pt", "Line Gain Compensation Point" };
      private static readonly string[] s_lineGainCompTrimNames = { "LGCT", "Line Gain Comp Trim", "Line Gain Compensating Trim" };

      /// <summary>
      /// Maps each generic function to its mic and line targets. The order inside each array
      /// matters: mic is at index 0 and line at index 1, matching modeToIndex, which returns 1 when
      /// the Mode LED is on and 0 otherwise.
      /// </summary>
      private static readonly
          Dictionary<NetIoMicAmpParameterControllerId, NetIoMicAmpParameterControllerId[]>
          s_forwardedFunctions = new Dictionary<NetIoMicAmpParameterControllerId, NetIoMicAmpParameterControllerId[]>
                        {
                            {
                                NetIoMicAmpParameterControllerId.Gain,
                                new[]
                                {
                                    NetIoMicAmpParameterControllerId.MicGain,
                                    NetIoMicAmpParameterControllerId.LineGain
                                }
                            },
                            {
                                NetIoMicAmpParameterControllerId.GainCompensationPoint,
                                new[]
                                {
                                    NetIoMicAmpParameterControllerId.MicGainCompensationPoint,
                                    NetIoMicAmpParameterControllerId.LineGainCompensationPoint
                                }
                            },
                            {
                                NetIoMicAmpParameterControllerId.GainCompensatingTrim,
                                new[]
                                {
                                    NetIoMicAmpParameterControllerId.MicGainCompensatingTrim,
                                    NetIoMicAmpParameterControllerId.LineGainCompensatingTrim
                                }
                            },
                            {
                                NetIoMicAmpParameterControllerId.ResetGainCompensation,
                                new[]
                                {
                                    NetIoMicAmpParameterControllerId.ResetMicGainCompensation,
                                    NetIoMicAmpParameterControllerId.ResetLineGainCompensation
                                } 
                            }
                        };

      /// <summary>
      /// The enum member name is the function name, so renaming a member changes every FunctionId
      /// built from it and the names the properties below return.
      /// </summary>
      private static string GetFunctionName(NetIoMicAmpParameterControllerId id)
      {
         return id.ToString();
      }

      /// <summary>
      /// Returns the shared static set itself, so a caller that modifies it changes it for every
      /// instance.
      /// </summary>
      public HashSet<string> FunctionNameStems { get { return s_functionNameStems; } }

      /// <summary>
      /// Each of these names goes through GetFunctionName, the same path BuildParameterControllers
      /// uses, so lookups by these names line up with the IDs built there.
      /// </summary>
      public string CompensatedGainFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.Gain); } }
      public string NetIoMicGainFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.MicGain); } }
      public string NetIoMicGainCompPointFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.MicGainCompensationPoint); } }
      public string NetIoPadFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.Pad); } }
      public string NetIoPadAmountFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.PadAmount); } }
      public string NetIoAutoPadFunctionName { get { return GetFunctionName(NetIoMicAmpParameterControllerId.AutoPadEngage); } }
      /// <summary>
      /// Returns one controller per directly controlled function. supplementaryAssignerFunctions
      /// receives the forwarding functions, then the ownership action, nudge switches, status LED
      /// and momentary audition.
      /// </summary>
      public ParameterController[] BuildParameterControllers(Func<string, FunctionId> buildIdFromName, AutoSection autoSection, out AssignerFunction[] supplementaryAssignerFunctions)
      {
         // Wraps the caller's name-to-ID conversion so that every ID in this method comes from an
         // enum member name.
         var functionIdFromEnumEntry = new Func<NetIoMicAmpParameterControllerId, FunctionId>(x => buildIdFromName(GetFunctionName(x)));

         // Kept in a variable because the LocalOwnershipActionAssignerFunction built below takes
         // this same controller instance.
         var local = new PRIRORA.DraneNo.IODevice.GenericControl.GroupedLocalOwnershipStateParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LocalOwnership), autoSection);
         // PadAmount gets AutoSection.None instead of the caller's autoSection. Owner name,
         // clear-all, both clip flags and the two wireless status controllers take no section at
         // all.
         var parameterControllers = new ParameterController[]
         {
            local,
            new PRIRORA.DraneNo.IODevice.GenericControl.GroupedOwnerNameParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.OwnerName)),
            new PRIRORA.DraneNo.IODevice.GenericControl.DanteLineModeParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Mode), autoSection),
            new AutoPadParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.AutoPadEngage), autoSection),
            new PadParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Pad), autoSection),
            new PadAmountParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.PadAmount), AutoSection.None),
            new AttentionParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Attention), autoSection),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.MicGain), autoSection),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.MicGainCompensationPoint), autoSection,   s_micGainCompPointNames),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.MicGainCompensatingTrim), autoSection,  s_micGainCompTrimNames),
            new ResetGainCompensationParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.ResetMicGainCompensation), autoSection),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LineGain), autoSection),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LineGainCompensationPoint), autoSection,   s_lineGainCompPointNames),
            new GroupedFloatAnalogueGainParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LineGainCompensatingTrim), autoSection,  s_lineGainCompTrimNames),
            new ResetGainCompensationParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.ResetLineGainCompensation), autoSection),
            new MuteParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Mute), autoSection),
            new LimiterParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LimiterIn), autoSection),
            new LockParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Lock), autoSection),
            new PhantomPowerParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.PhantomPower), autoSection),
            new AuditionParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Audition), autoSection),
            new PRIRORA.IODevice.GenericControl.ClearAttentionLedsParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.AttentionClearAll)),
            new LatchedSignalClipFlagParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.CompensatedSignalClipFlag)),
            new LatchedSignalClipFlagParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.UncompensatedSignalClipFlag)),
            new WirelessRfStatusParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.RFPowerBars)),
            new WirelessBatteryStatusParameterController(functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.BatteryBars))
         };
         // Must be assigned here because the concatenation below reads the out parameter. ToArray
         // also runs the deferred forwarding query now, exactly once.
         supplementaryAssignerFunctions = BuildForwardingAssignerFunctions(functionIdFromEnumEntry).ToArray();

         // Both nudge switches act on the generic compensation point, which is also a forwarding
         // source, so each press applies a delta of +3.0 or -3.0 to it.
         FunctionId functionId = functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.GainCompensationPoint);
         var nudgeIncrement = new RealToDeltaSwitch
                (
                   functionId,
                   "NudgeIncrement" + functionId.Name,
                   new[] { "Inc" },
                   3.0,
                   AssignerFunctionLocation.Local
                );

         var nudgeDecrement = new RealToDeltaSwitch
            (
               functionId,
               "NudgeDecrement" + functionId.Name,
               new[] { "Dec" },
               -3.0,
               AssignerFunctionLocation.Local
            );

         // The status LED reads the generic compensating trim through
         // s_gainCompensationLedThresholds: 0.0 maps to off and 1E-6 to green.
         FunctionId functionId2 = functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.GainCompensatingTrim);
         var ledFunction = new RealToLed
            (
               functionId2,
               "LedStatus" + functionId2.Name,
               new[] { "GCSt", "Gain Comp Status", "Gain Compensation Status" },
               s_gainCompensationLedThresholds,
               s_gainCompensationActiveLed,
               AssignerFunctionLocation.Local
            );

         // The adaptor drives the latching Audition function but is named after MomentaryAudition;
         // functionId3 supplies only that name.
         FunctionId functionId1 = functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Audition);
         FunctionId functionId3 = functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.MomentaryAudition);
         var momentaryAudition =
         new PRIRORA.AssignerLib.Adaptors.LatchToMomentarySwitch
         (
            functionId1,
            functionId3.Name,
            false,
            null,
            AssignerFunctionLocation.Local
         );

         // Flattened order: the forwarding functions first, then the ownership action bound to the
         // local controller, then both nudge switches, the LED and the momentary audition.
         supplementaryAssignerFunctions =
            new IEnumerable<AssignerFunction>[]
            {
               supplementaryAssignerFunctions,
               new AssignerFunction[] { new PRIRORA.DraneNo.IODevice.GenericControl.LocalOwnershipActionAssignerFunction
                  (functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.LocalOwnershipAction), local) },
               new[]
               {
                  nudgeIncrement.SwitchFunction,
                  nudgeDecrement.SwitchFunction,
                  ledFunction.LedFunction,
                  momentaryAudition.MomentaryAssignerFunction
               },
            }.Flatten().ToArray();

         return parameterControllers;
      }

      /// <summary>
      /// Returns a deferred Select: nothing is built until the result is enumerated, and each
      /// enumeration creates new forwarding functions and calls functionIdFromEnumEntry again.
      /// </summary>
      private static IEnumerable<AssignerFunction> BuildForwardingAssignerFunctions(Func<NetIoMicAmpParameterControllerId, FunctionId> functionIdFromEnumEntry)
      {
         PriroraAssert.Assert(functionIdFromEnumEntry != null);

         // Computed once, eagerly, and shared by every forwarding function.
         var modeFunctionId = functionIdFromEnumEntry(NetIoMicAmpParameterControllerId.Mode);

         AssignerFunctionLocation location = AssignerFunctionLocation.Local;
         // LedStatus.On gives 1, the position of the line target in each array; any other status
         // gives 0, the mic target. The same location is passed for both location parameters
         // below.
         PRIRORA.AssignerLib.Adaptors.FunctionForwardingAssignerFunction<LedValueEventArgs>.ValueEventArgsToIndex modeToIndex = ledValue => ledValue.LedStatus == LedStatus.On ? 1 : 0;

         return s_forwardedFunctions.Select
            (
               pair =>
               {
                  // The target IDs keep the array order of s_forwardedFunctions, which the index
                  // from modeToIndex depends on.
                  FunctionId sourceFunctionId = functionIdFromEnumEntry(pair.Key);
                  FunctionId[] targetFunctionIds = pair.Value.Select(functionIdFromEnumEntry).ToArray();

                  // The cast makes Select yield IEnumerable<AssignerFunction> rather than the
                  // generic subtype.
                  return (AssignerFunction)new
                        PRIRORA.AssignerLib.Adaptors.FunctionForwardingAssignerFunction<LedValueEventArgs>
                        (
                           sourceFunctionId,
                           modeFunctionId,
                           location,
                           modeToIndex,
                           location,
                           targetFunctionIds
                        );
               }
            );
      }
   }
}
