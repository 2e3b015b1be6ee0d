/*
 * Builds per-channel AND switch functions, each tying one selection control to the dynamics
 * parameter functions of several processor sub-pages. CreateAndSelectionFunctions calls one
 * builder per selection control, and each builder passes CreateSelectionFunction a dictionary from
 * sub-page name to parameter name. CreateSelectionFunction joins the stub, each key and its value
 * into a NetworkFunctionId name. It then constructs an AndSwitchFunction named stub plus selection
 * control over those ids. None of the methods return anything or keep a reference to what they
 * construct.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public static class DynamicsBayParamAndSelectionFunctions
    {
        /// <summary>
        /// One-element caption array shared by every switch function built here, so all of them get
        /// the same caption list.
        /// </summary>
        static readonly string[] defaultCaptions = {""};
        /// <summary>
        /// Makes 33 switches: 29 single-switch calls plus four from the bandwidth call. Compressor,
        /// gate and limiter entries each get threshold, ratio or range, knee and filter frequency.
        /// Gate attack, hold and release go through the gate-controls builder rather than the
        /// attack/hold/release builder. Only the compressor and limiter get make-up gain and delay.
        /// The de-esser gets neither timing nor gain switches.
        /// </summary>
        public static void CreateAndSelectionFunctions(string selectBayParamStub)
        {
            DynamicsThresholdSelectionFunction(selectBayParamStub, "CompressorThreshold");
            DynamicsRatioOrRangeSelectionFunction(selectBayParamStub, "CompressorRatio");
            DynamicsKneeSelectionFunction(selectBayParamStub, "CompressorKnee");
            DynamicsFilterFrequencySelectionFunction(selectBayParamStub, "CompressorFilterFrequency");
            DynamicsMakeUpGainSelectionFunction(selectBayParamStub, "CompressorMakeUpGain");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "CompressorAttack", "Attack");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "CompressorHold", "Hold");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "CompressorRelease", "Release");
            DynamicsThresholdSelectionFunction(selectBayParamStub, "GateThreshold");
            DynamicsRatioOrRangeSelectionFunction(selectBayParamStub, "GateRange");
            DynamicsKneeSelectionFunction(selectBayParamStub, "GateKnee");
            DynamicsFilterFrequencySelectionFunction(selectBayParamStub, "GateFilterFrequency");
            DynamicsGateControlsSelectionFunction(selectBayParamStub, "GateAttack");
            DynamicsGateControlsSelectionFunction(selectBayParamStub, "GateHold");
            DynamicsGateControlsSelectionFunction(selectBayParamStub, "GateRelease");
            DynamicsDelaySelectionFunction(selectBayParamStub, "CompressorDelay");
            DynamicsThresholdSelectionFunction(selectBayParamStub, "LimiterThreshold");
            DynamicsRatioOrRangeSelectionFunction(selectBayParamStub, "LimiterRatio");
            DynamicsKneeSelectionFunction(selectBayParamStub, "LimiterKnee");
            DynamicsFilterFrequencySelectionFunction(selectBayParamStub, "LimiterFilterFrequency");
            DynamicsMakeUpGainSelectionFunction(selectBayParamStub, "LimiterMakeUpGain");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "LimiterAttack", "Attack");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "LimiterHold", "Hold");
            DynamicsAttackHoldReleaseSelectionFunction(selectBayParamStub, "LimiterRelease", "Release");
            DynamicsDelaySelectionFunction(selectBayParamStub, "LimiterDelay");
            DynamicsThresholdSelectionFunction(selectBayParamStub, "DeEsserThreshold");
            DynamicsRatioOrRangeSelectionFunction(selectBayParamStub, "DeEsserRatio");
            DynamicsKneeSelectionFunction(selectBayParamStub, "DeEsserKnee");
            DynamicsFilterFrequencySelectionFunction(selectBayParamStub, "DeEsserFilterFrequency");
            DynamicsFilterBandwidthSelectionFunctions(selectBayParamStub);
        }

        /// <summary>
        /// Each dictionary entry becomes one PerChannel, Internal input whose name is stub + key +
        /// value. For example, stub "S", control "GateKnee" and entry {"GateLimiterSubPage",
        /// "GateKnee"} give a switch named "SGateKnee" with the input
        /// "SGateLimiterSubPageGateKnee". Because keys are unique, a sub-page can feed a switch
        /// only once.
        /// </summary>
        static void CreateSelectionFunction(Dictionary<string, string> subPageFunctions, string bayParamStub, string selectionControl)
        {
            new AndSwitchFunction(bayParamStub + selectionControl, AssignerRegularity.PerChannel, 0, 0, defaultCaptions,
                subPageFunctions.Select(subPageFunction => new NetworkFunctionId(
                    bayParamStub + subPageFunction.Key + subPageFunction.Value, AssignerRegularity.PerChannel, 0, 0,
                    AssignerFunctionLocation.Internal)).ToArray());
        }

        /// <summary>
        /// Both gate sub-pages map to the same GateThreshold parameter, giving five inputs.
        /// Whichever dynamics selection control is passed in gets the same five inputs.
        /// </summary>
        public static void DynamicsThresholdSelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "CompressorThreshold"},
                {"LimiterSubPage", "LimiterThreshold"},
                {"GateCompressorSubPage", "GateThreshold"},
                {"GateLimiterSubPage", "GateThreshold"},
                {"DeEsserSubPage", "DeEsserThreshold"}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// Uses the filter sub-pages instead of the main ones, but keeps the same five-processor
        /// shape and the shared gate parameter.
        /// </summary>
        public static void DynamicsFilterFrequencySelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorFilterSubPage", "CompressorFilterFrequency"},
                {"LimiterFilterSubPage", "LimiterFilterFrequency"},
                {"GateCompressorFilterSubPage", "GateFilterFrequency"},
                {"GateLimiterFilterSubPage", "GateFilterFrequency"},
                {"DeEsserFilterSubPage", "DeEsserFilterFrequency"}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// One builder serves both ratio and range controls, because the gate sub-pages read
        /// GateRange where the other processors read a Ratio parameter.
        /// </summary>
        public static void DynamicsRatioOrRangeSelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "CompressorRatio"},
                {"LimiterSubPage", "LimiterRatio"},
                {"GateCompressorSubPage", "GateRange"},
                {"GateLimiterSubPage", "GateRange"},
                {"DeEsserSubPage", "DeEsserRatio"}
            }, selectBayParamStub, selectionControl);
        }

        public static void DynamicsKneeSelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "CompressorKnee"},
                {"LimiterSubPage", "LimiterKnee"},
                {"GateCompressorSubPage", "GateKnee"},
                {"GateLimiterSubPage", "GateKnee"},
                {"DeEsserSubPage", "DeEsserKnee"}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// Gives four inputs and leaves out the de-esser. The gate-compressor and gate-limiter
        /// sub-pages point at the compressor and limiter make-up gain, since there is no gate
        /// make-up gain parameter here.
        /// </summary>
        public static void DynamicsMakeUpGainSelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "CompressorMakeUpGain"},
                {"LimiterSubPage", "LimiterMakeUpGain"},
                {"GateCompressorSubPage", "CompressorMakeUpGain"},
                {"GateLimiterSubPage", "LimiterMakeUpGain"}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// The suffix is appended to "Compressor" or "Limiter", so "Hold" yields "CompressorHold"
        /// and "LimiterHold". That gives eight inputs across the main and filter sub-pages.
        /// Compressor and limiter controls receive the same set, because the mapping does not
        /// depend on selectionControl.
        /// </summary>
        public static void DynamicsAttackHoldReleaseSelectionFunction(string selectBayParamStub, string selectionControl,
            string attackReleaseHold)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "Compressor" + attackReleaseHold},
                {"CompressorFilterSubPage", "Compressor" + attackReleaseHold},
                {"GateCompressorSubPage", "Compressor" + attackReleaseHold},
                {"GateCompressorFilterSubPage", "Compressor" + attackReleaseHold},
                {"LimiterSubPage", "Limiter" + attackReleaseHold},
                {"LimiterFilterSubPage", "Limiter" + attackReleaseHold},
                {"GateLimiterSubPage", "Limiter" + attackReleaseHold},
                {"GateLimiterFilterSubPage", "Limiter" + attackReleaseHold}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// Every sub-page maps to the selection control name itself. For "GateAttack" the inputs
        /// are stub + "CompressorSubPageGateAttack", stub + "GateLimiterFilterSubPageGateAttack"
        /// and so on. That is eight inputs with no de-esser sub-page.
        /// </summary>
        public static void DynamicsGateControlsSelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", selectionControl},
                {"CompressorFilterSubPage", selectionControl},
                {"LimiterSubPage", selectionControl},
                {"LimiterFilterSubPage", selectionControl},
                {"GateCompressorSubPage", selectionControl},
                {"GateCompressorFilterSubPage", selectionControl},
                {"GateLimiterSubPage", selectionControl},
                {"GateLimiterFilterSubPage", selectionControl}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// Same eight-sub-page shape as the attack/hold/release mapping. The compressor-side pages
        /// map to CompressorDelay and the limiter-side pages map to LimiterDelay.
        /// </summary>
        public static void DynamicsDelaySelectionFunction(string selectBayParamStub, string selectionControl)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorSubPage", "CompressorDelay"},
                {"CompressorFilterSubPage", "CompressorDelay"},
                {"GateCompressorSubPage", "CompressorDelay"},
                {"GateCompressorFilterSubPage", "CompressorDelay"},
                {"LimiterSubPage", "LimiterDelay"},
                {"LimiterFilterSubPage", "LimiterDelay"},
                {"GateLimiterSubPage", "LimiterDelay"},
                {"GateLimiterFilterSubPage", "LimiterDelay"}
            }, selectBayParamStub, selectionControl);
        }

        /// <summary>
        /// Creates four separate switches, one per bandwidth parameter, each over filter sub-pages
        /// only. The selection control name equals the parameter name, so the compressor switch is
        /// named stub + "CompressorFilterBandwidth" with the single input stub +
        /// "CompressorFilterSubPageCompressorFilterBandwidth".
        /// </summary>
        public static void DynamicsFilterBandwidthSelectionFunctions(string selectBayParamStub)
        {
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"CompressorFilterSubPage", "CompressorFilterBandwidth"}
            }, selectBayParamStub, "CompressorFilterBandwidth");
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"LimiterFilterSubPage", "LimiterFilterBandwidth"}
            }, selectBayParamStub, "LimiterFilterBandwidth");
            // Gate bandwidth is the only one of the four with two inputs, because both gate filter
            // sub-pages share the GateFilterBandwidth parameter.
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"GateCompressorFilterSubPage", "GateFilterBandwidth"},
                {"GateLimiterFilterSubPage", "GateFilterBandwidth"}
            }, selectBayParamStub, "GateFilterBandwidth");
            CreateSelectionFunction(new Dictionary<string, string>
            {
                {"DeEsserFilterSubPage", "DeEsserFilterBandwidth"}
            }, selectBayParamStub, "DeEsserFilterBandwidth");
        }
    }
}
