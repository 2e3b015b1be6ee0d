/*
 * Builds the assigner's function groups and control groups for several effects rack types. Each
 * function group gets its id from a fixed url string through the specifier, is tied to an
 * EffectsRackType, and is filled by chained AddFunction calls. Each control group gets its id from
 * GetControlGroupId(groupName, 0) and is filled with control names under a caller-supplied prefix.
 * Wherever a function builder and a control builder cover the same rack, both lists have the same
 * length and the same order. Many parameters are followed directly by a selection function from
 * EffectsParamsGroups.MakeSimpleParamSelectionFunction, and their controls by a matching "Select"
 * control.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public partial class EffectsGroups : GroupBuilder
    {
        /// <summary>
        /// Returns the ambisonics transcoder's 22 functions in a fixed order that parallels
        /// CreateAmbisonicsTranscoderControls entry for entry.
        /// </summary>
        private FunctionGroup CreateAmbisonicsTranscoderFunctions(FunctionGroupSpecifier specifier)
        {
            const string url = "FxAmbisonicsTranscoder";

            // Unlike the other groups here, the third argument is null rather than a ".Visible"
            // name.
            FunctionGroup group = new EffectFunctionGroup(specifier.ToFunctionGroupId(url), EffectsRackType.AmbisonicsTranscoder, null);
            // Only MicRotation, FrontRearZoom, FrontTilt.Linked, RearTilt.Linked and HfBalance get
            // a selection function, each placed right after its parameter. The meters, format,
            // switches and widths have none, so inserting or removing one shifts every later
            // position.
            FunctionGroup value = group
                .AddFunction("AmbiTrans.InputMeter")
                .AddFunction("AmbiTrans.OutputMeter")
                .AddFunction("AmbiTrans.InputFormat")
                .AddFunction("AmbiTrans.MicInvert")
                .AddFunction("AmbiTrans.MicEndfire")
                .AddFunction("AmbiTrans.MicRotation")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmbisonicsTranscoder, "AmbiTrans.MicRotation"))
                .AddFunction("AmbiTrans.MicRotationAroundFwdAxis")
                .AddFunction("AmbiTrans.MicRotationAroundLeftAxis")
                .AddFunction("AmbiTrans.FrontRearZoom")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmbisonicsTranscoder, "AmbiTrans.FrontRearZoom"))
                .AddFunction("AmbiTrans.FrontTilt.Linked")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmbisonicsTranscoder, "AmbiTrans.FrontTilt.Linked"))
                .AddFunction("AmbiTrans.RearTilt.Linked")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmbisonicsTranscoder, "AmbiTrans.RearTilt.Linked"))
                .AddFunction("AmbiTrans.TiltLink")
                .AddFunction("AmbiTrans.HfBalance")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmbisonicsTranscoder, "AmbiTrans.HfBalance"))
                .AddFunction("AmbiTrans.InPhase")
                .AddFunction("AmbiTrans.EnableCentre")
                .AddFunction("AmbiTrans.FrontWidth")
                .AddFunction("AmbiTrans.RearWidth");

            return value;
        }

        /// <summary>
        /// Lists 22 controls in the same order as CreateAmbisonicsTranscoderFunctions. Some names
        /// differ from the function names, such as MicRotationAroundForwardAxis against
        /// MicRotationAroundFwdAxis and FrontTilt against FrontTilt.Linked, so the two lists line
        /// up by position rather than by spelling.
        /// </summary>
        private ControlGroup CreateAmbisonicsTranscoderControls(string groupName, string prefix, AssignerControlLocation location)
        {
            // Every control builder in this file uses index 0, so the group id depends only on
            // groupName.
            return new ControlGroup(
                    GetControlGroupId(groupName, 0),
                    location)
                .AddControl(prefix + ".InputMeter")
                .AddControl(prefix + ".OutputMeter")
                .AddControl(prefix + ".InputFormat")
                .AddControl(prefix + ".MicInvert")
                .AddControl(prefix + ".MicEndfire")
                .AddControl(prefix + ".MicRotation")
                .AddControl(prefix + ".SelectMicRotation")
                .AddControl(prefix + ".MicRotationAroundForwardAxis")
                .AddControl(prefix + ".MicRotationAroundLeftAxis")
                .AddControl(prefix + ".FrontRearZoom")
                .AddControl(prefix + ".SelectFrontRearZoom")
                .AddControl(prefix + ".FrontTilt")
                .AddControl(prefix + ".SelectFrontTilt")
                .AddControl(prefix + ".RearTilt")
                .AddControl(prefix + ".SelectRearTilt")
                .AddControl(prefix + ".TiltLink")
                .AddControl(prefix + ".HfBalance")
                .AddControl(prefix + ".SelectHfBalance")
                .AddControl(prefix + ".InPhase")
                .AddControl(prefix + ".EnableCentre")
                .AddControl(prefix + ".FrontWidth")
                .AddControl(prefix + ".RearWidth");
        }

        /// <summary>
        /// Sixteen controls alternating value and "Select" control for eight parameters, ordered to
        /// match CreateAmpCabFunctions.
        /// </summary>
        private ControlGroup CreateAmpCabControls(string groupName, string prefix, AssignerControlLocation location)
        {
            return new ControlGroup(
                    GetControlGroupId(groupName, 0),
                    location)
                .AddControl(prefix + ".PreGain")
                .AddControl(prefix + ".SelectPreGain")
                .AddControl(prefix + ".Buzz")
                .AddControl(prefix + ".SelectBuzz")
                .AddControl(prefix + ".Punch")
                .AddControl(prefix + ".SelectPunch")
                .AddControl(prefix + ".Crunch")
                .AddControl(prefix + ".SelectCrunch")
                .AddControl(prefix + ".Drive")
                .AddControl(prefix + ".SelectDrive")
                .AddControl(prefix + ".Low")
                .AddControl(prefix + ".SelectLow")
                .AddControl(prefix + ".High")
                .AddControl(prefix + ".SelectHigh")
                .AddControl(prefix + ".PostGain")
                .AddControl(prefix + ".SelectPostGain");
        }

        /// <summary>
        /// Every one of the eight amp cabinet parameters is added together with a selection
        /// function built for the same name, giving 16 functions.
        /// </summary>
        private FunctionGroup CreateAmpCabFunctions(FunctionGroupSpecifier specifier)
        {
            const string url = "FxAmpCabFunctions";

            // "AmpCab.Visible" is passed as the third argument, where the ambisonics group passes
            // null.
            FunctionGroup group = new EffectFunctionGroup(specifier.ToFunctionGroupId(url), EffectsRackType.AmpCabinet, "AmpCab.Visible");
            FunctionGroup value = group
                .AddFunction("AmpCabPreGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabPreGain"))
                .AddFunction("AmpCabBuzz")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabBuzz"))
                .AddFunction("AmpCabPunch")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabPunch"))
                .AddFunction("AmpCabCrunch")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabCrunch"))
                .AddFunction("AmpCabDrive")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabDrive"))
                .AddFunction("AmpCabLow")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabLow"))
                .AddFunction("AmpCabHigh")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabHigh"))
                .AddFunction("AmpCabPostGain")
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.AmpCabinet, "AmpCabPostGain"));

            return value;
        }

        /// <summary>
        /// Returns a group with no controls, created at AssignerControlLocation.Screen; the prefix
        /// and location arguments are not read.
        /// </summary>
        private ControlGroup CreateAutoBpmControls(string groupName, string prefix, AssignerControlLocation location)
        {
            return new ControlGroup(
                GetControlGroupId(groupName, 0),
                AssignerControlLocation.Screen);
        }

        private FunctionGroup CreateAutoBpmFunctions(FunctionGroupSpecifier specifier)
        {
            const string url = "FxAutoBpm";

            // No functions are added, so the group carries only its id, rack type and the
            // "AutoBpm.Visible" name.
            FunctionGroup value = new EffectFunctionGroup(specifier.ToFunctionGroupId(url), EffectsRackType.AutoBpm, "AutoBpm.Visible");
            return value;
        }

        /// <summary>
        /// Six controls for a single-value effect, matching the six entries CreateValueFunctions
        /// produces for any rack type.
        /// </summary>
        private ControlGroup CreateValueControls(string groupName, string prefix, AssignerControlLocation location)
        {
            return new ControlGroup(
                GetControlGroupId(groupName, 0),
                location)
                .AddControl(prefix + ".Mode")
                .AddControl(prefix + ".Dec")
                .AddControl(prefix + ".Inc")
                .AddControl(prefix + ".Value")
                .AddControl(prefix + ".SelectValue")
                .AddControl(prefix + ".UnitsDisplay");
        }

        /// <summary>
        /// Shared builder for rack types that expose one value: every name comes from the enum
        /// member's name. For EffectsRackType.AutoBpm it would give id url "FxAutoBpmFunctions",
        /// visibility "AutoBpm.Visible" and functions AutoBpmMode, AutoBpmDec, AutoBpmInc and
        /// AutoBpm.
        /// </summary>
        private FunctionGroup CreateValueFunctions(FunctionGroupSpecifier specifier, EffectsRackType rackType)
        {
            // The parameter function takes the bare rack type name, while Mode, Dec and Inc add a
            // suffix to it.
            string paramName = rackType.ToString();

            FunctionGroup group = new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + rackType.ToString() + "Functions"), rackType, rackType.ToString() + ".Visible");
            // paramName appears twice, fourth and sixth, around its selection function. That gives
            // six entries in the same order as the Mode, Dec, Inc, Value, SelectValue,
            // UnitsDisplay controls.
            FunctionGroup value = group
                .AddFunction(rackType.ToString() + "Mode")
                .AddFunction(rackType.ToString() + "Dec")
                .AddFunction(rackType.ToString() + "Inc")
                .AddFunction(paramName)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, paramName))
                .AddFunction(paramName);

            return value;
        }

        /// <summary>
        /// Fourteen controls pairing each of seven parameters with its "Select" control, value
        /// first. Adding a parameter means adding both entries together to keep the alternation.
        /// </summary>
        private ControlGroup CreateDriveToneControls(string groupName, string prefix, AssignerControlLocation location)
        {
            return new ControlGroup(
                    GetControlGroupId(groupName, 0),
                    location)
                .AddControl(prefix + ".Drive")
                .AddControl(prefix + ".SelectDrive")
                .AddControl(prefix + ".Presence")
                .AddControl(prefix + ".SelectPresence")
                .AddControl(prefix + ".Blend")
                .AddControl(prefix + ".SelectBlend")
                .AddControl(prefix + ".Bass")
                .AddControl(prefix + ".SelectBass")
                .AddControl(prefix + ".Mid")
                .AddControl(prefix + ".SelectMid")
                .AddControl(prefix + ".Treble")
                .AddControl(prefix + ".SelectTreble")
                .AddControl(prefix + ".PostGain")
                .AddControl(prefix + ".SelectPostGain");
        }
    }
}
