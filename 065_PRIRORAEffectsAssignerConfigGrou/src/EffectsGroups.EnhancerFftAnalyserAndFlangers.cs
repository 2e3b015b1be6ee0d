/*
 * Builds assigner configuration for four effect racks: the Enhancer, FFTAnalyser, BandSplitFlanger
 * and ClassicFlanger rack types. Each rack has a pair of builders. One returns a ControlGroup
 * whose control names are the caller's prefix plus fixed suffixes. The other returns an
 * EffectFunctionGroup that is tied to an EffectsRackType and shown under a visibility key. Each
 * group is made by one fluent chain of AddControl or AddFunction calls, so the call order is the
 * entry order. Within each pair the controls and functions match in count and order, for example
 * sixteen of each for the Enhancer rack. Nothing is stored between calls, and every call builds a
 * new group.
 */
namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
	using PRIRORA.AssignerGroups;
	using PRIRORA.NetworkTypes;
	using PRIRORA.GraphicsAssignerLib;

	public partial class EffectsGroups : GroupBuilder
	{
		/// <summary>
		/// Holds the controls that line up with FreeNetwork. Each of the eight values from Input to
		/// Output is followed by its Select twin, giving sixteen controls. With controlPrefix "Fx1"
		/// the first two are "Fx1.Input" and "Fx1.SelectInput".
		/// </summary>
		private ControlGroup SaveActivator(string groupName, string controlPrefix, AssignerControlLocation location)
		{
			// Every control builder here passes groupName with the same second argument, 0, to
			// GetControlGroupId. The location is passed through unchanged.
			return
			new ControlGroup(GetControlGroupId(groupName, 0), location)

				.AddControl(controlPrefix + ".Input"                     )
				.AddControl(controlPrefix + ".SelectInput"               )

				.AddControl(controlPrefix + ".LfCutOff"                  )
				.AddControl(controlPrefix + ".SelectLfCutOff"            )

				.AddControl(controlPrefix + ".LfDrive"                   )
				.AddControl(controlPrefix + ".SelectLfDrive"             )

				.AddControl(controlPrefix + ".LfAmount"                   )
				.AddControl(controlPrefix + ".SelectLfAmount"             )


				.AddControl(controlPrefix + ".HfCutOff"                  )
				.AddControl(controlPrefix + ".SelectHfCutOff"            )

				.AddControl(controlPrefix + ".HfDrive"                   )
				.AddControl(controlPrefix + ".SelectHfDrive"             )

				.AddControl(controlPrefix + ".HfAmount"                  )
				.AddControl(controlPrefix + ".SelectHfAmount"            )

				.AddControl(controlPrefix + ".Output"                    )
				.AddControl(controlPrefix + ".SelectOutput"              )
				;
		}

		/// <summary>
		/// Each value function uses Defs.OnOffRegularity and is followed by the selection function
		/// that MakeSimpleParamSelectionFunction builds for the same name and rack. That gives
		/// eight pairs in the order SaveActivator lists its controls. The group id name and
		/// visibility key are literals here, unlike PrintForm, which derives them from the rack
		/// type.
		/// </summary>
		private FunctionGroup FreeNetwork(FunctionGroupSpecifier specifier)
		{
			// rackType goes both to the group and to every selection function, so changing this
			// one constant moves all of them to another rack together.
			const EffectsRackType rackType = EffectsRackType.Enhancer;

			// The specifier turns the fixed name "FxEnhancerFunctions" into the group id, so
			// groups built from different specifiers can share this name.
			return
			new EffectFunctionGroup(specifier.ToFunctionGroupId("FxEnhancerFunctions"), rackType, "Enhancer.Visible")

				.AddFunction("EnhancerInGain"                  ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerInGain"))

				.AddFunction("EnhancerLfCutOff"                  ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerLfCutOff"))

				.AddFunction("EnhancerLfDrive"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerLfDrive"))

				.AddFunction("EnhancerLfAmount"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerLfAmount"))

				.AddFunction("EnhancerHfCutOff"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerHfCutOff"))

				.AddFunction("EnhancerHfDrive"                ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerHfDrive"))

				.AddFunction("EnhancerHfAmount"               ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerHfAmount"))

				.AddFunction("EnhancerOutGain"                ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "EnhancerOutGain"))

				;
		}

		/// <summary>
		/// Holds seventeen controls in the same order as the functions of PrintForm. Only Offset
		/// has a Select twin. The rest are single controls, such as the graph, user frequency, slot
		/// and Specgram entries.
		/// </summary>
		private ControlGroup PublishFunction(string groupName, string controlPrefix, AssignerControlLocation location)
		{
			return
			new ControlGroup(GetControlGroupId(groupName, 0), location)

				.AddControl(controlPrefix + ".SpeedSlow"                 )
				.AddControl(controlPrefix + ".SpeedFast"                 )
				.AddControl(controlPrefix + ".Graph"                     )
				.AddControl(controlPrefix + ".MasterGraph"               )

				.AddControl(controlPrefix + ".Offset"                    )
				.AddControl(controlPrefix + ".SelectOffset"              )

				.AddControl(controlPrefix + ".ShowMax"                   )
				.AddControl(controlPrefix + ".ShowUser"                  )
				.AddControl(controlPrefix + ".UserFreq"                  )
				.AddControl(controlPrefix + ".UserSlotIndex"             )
				.AddControl(controlPrefix + ".UserTime"                  )
				.AddControl(controlPrefix + ".SlotFreqs"                 )
				.AddControl(controlPrefix + ".SlotFreqLabels"            )
				.AddControl(controlPrefix + ".Difference"                )



				.AddControl(controlPrefix + ".Play"                      )


				.AddControl(controlPrefix + ".SpecgramMode"              )
				.AddControl(controlPrefix + ".SpecgramWipe"              );
		}

		/// <summary>
		/// Spectrum analyser functions. Names are built from rackType.ToString(), so renaming the
		/// FFTAnalyser enum member changes every function name, the group id and the
		/// visibility key together. The last three functions use fixed names that do
		/// not follow the rack type.
		/// </summary>
		private FunctionGroup PrintForm(FunctionGroupSpecifier specifier)
		{
			// With this value, rackType.ToString() yields "FFTAnalyser". So the first function is
			// "FFTAnalyserSpeedSlow" and the id name is "FxFFTAnalyserFunctions". The "Fx" +
			// rackType concatenation calls the same ToString implicitly.
			const EffectsRackType rackType = EffectsRackType.FFTAnalyser;

			// Only Offset is followed by a selection function. SlotFreqs and SlotFreqLabels take
			// AssignerRegularity.SLIGHT_DISABLED instead of Defs.OnOffRegularity.
			// SelectFftAnalyserSpecgramPage passes a GRAPHICS location and no regularity. The slot
			// index entry is the only name containing a dot: "FFTAnalyserUserFreq.SlotIndex".
			return
			new EffectFunctionGroup(specifier.ToFunctionGroupId("Fx" + rackType + "Functions"), rackType, rackType.ToString() + ".Visible")

				  .AddFunction(rackType.ToString() + "SpeedSlow"                        ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "SpeedFast"                        ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "Graph"                            ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "MasterGraph"                      ,  regularity: Defs.OnOffRegularity)

				  .AddFunction(rackType.ToString() + "Offset"                           ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, rackType.ToString() + "Offset"))

				  .AddFunction(rackType.ToString() + "ShowMax"                          ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "ShowUser"                         ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "UserFreq"                         ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "UserFreq" + ".SlotIndex"          ,  regularity: Defs.OnOffRegularity)
				  .AddFunction(rackType.ToString() + "UserTime"                         ,  regularity: Defs.OnOffRegularity)

				  .AddFunction(rackType.ToString() + "SlotFreqs"                        ,  regularity: AssignerRegularity.SLIGHT_DISABLED)
				  .AddFunction(rackType.ToString() + "SlotFreqLabels"                   ,  regularity: AssignerRegularity.SLIGHT_DISABLED)
				  .AddFunction(rackType.ToString() + "Difference"                       ,  regularity: Defs.OnOffRegularity)

				  .AddFunction("FFTAnalyserPlay"                                        ,  regularity: Defs.OnOffRegularity)

				  .AddFunction("SelectFftAnalyserSpecgramPage"                          ,  location: AssignerFunctionLocation.GRAPHICS)
				  .AddFunction("FFTAnalyserSpecgramWipe"                                ,  regularity: Defs.OnOffRegularity)
				  ;
		}

		/// <summary>
		/// Holds eight controls: Mix, ModRate, ModDepth and Feedback, each followed by its Select
		/// twin, in the order LoadTreeNode adds its functions. JoinProcess starts with the same
		/// eight names and then adds two curve controls.
		/// </summary>
		private ControlGroup DetachConfig(string groupName, string controlPrefix, AssignerControlLocation location)
		{
			return
			new ControlGroup(GetControlGroupId(groupName, 0), location)

				.AddControl(controlPrefix + ".Mix"                    )
				.AddControl(controlPrefix + ".SelectMix"              )
				.AddControl(controlPrefix + ".ModRate"                   )
				.AddControl(controlPrefix + ".SelectModRate"             )
				.AddControl(controlPrefix + ".ModDepth"                  )
				.AddControl(controlPrefix + ".SelectModDepth"            )
				.AddControl(controlPrefix + ".Feedback"                  )
				.AddControl(controlPrefix + ".SelectFeedback"            )
				;
		}

		/// <summary>
		/// Functions for the BandSplitFlanger rack, named FlangerBandsplit. The ids and the visibility
		/// key are literals, so the enum name and the function names are not linked.
		/// </summary>
		private FunctionGroup LoadTreeNode(FunctionGroupSpecifier specifier)
		{
			// This rack type is what each of the four selection functions receives, so it alone
			// ties them to a rack. The strings below have no effect on that.
			const EffectsRackType rackType = EffectsRackType.BandSplitFlanger;

			// Holds four value functions, each immediately followed by its selection function,
			// giving eight entries that line up with DetachConfig.
			return
			new EffectFunctionGroup(specifier.ToFunctionGroupId("FxFlangerBandsplitFunctions"), rackType, "FlangerBandsplit.Visible")

				.AddFunction("FlangerBandsplitMix"                  ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerBandsplitMix"))

				.AddFunction("FlangerBandsplitModRate"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerBandsplitModRate"))

				.AddFunction("FlangerBandsplitModDepth"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerBandsplitModDepth"))

				.AddFunction("FlangerBandsplitFeedback"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerBandsplitFeedback"))
				;
		}

		/// <summary>
		/// Holds ten controls: the same four value and Select pairs as DetachConfig, then
		/// CurveTriangle and CurveSine with no Select twin, matching the order of ShowCondition.
		/// </summary>
		private ControlGroup JoinProcess(string groupName, string controlPrefix, AssignerControlLocation location)
		{
			return
			new ControlGroup(GetControlGroupId(groupName, 0), location)

				.AddControl(controlPrefix + ".Mix"                   )
				.AddControl(controlPrefix + ".SelectMix"             )
				.AddControl(controlPrefix + ".ModRate"               )
				.AddControl(controlPrefix + ".SelectModRate"         )
				.AddControl(controlPrefix + ".ModDepth"              )
				.AddControl(controlPrefix + ".SelectModDepth"        )
				.AddControl(controlPrefix + ".Feedback"               )
				.AddControl(controlPrefix + ".SelectFeedback"         )
				.AddControl(controlPrefix + ".CurveTriangle"         )
				.AddControl(controlPrefix + ".CurveSine"             );
		}

		/// <summary>
		/// Functions for the ClassicFlanger rack, named FlangerClassic. The two curve functions get no
		/// selection function, because they are plain switches and not selectable parameters.
		/// </summary>
		private FunctionGroup ShowCondition(FunctionGroupSpecifier specifier)
		{
			// The four value functions use the same suffixes as LoadTreeNode's. They differ only
			// in the FlangerClassic prefix and this rack type, so the two flanger groups differ in
			// both names and rack.
			const EffectsRackType rackType = EffectsRackType.ClassicFlanger;

			// After the last selection function come the two curve functions with
			// Defs.OnOffRegularity, giving ten entries in the order JoinProcess lists its
			// controls.
			return
			new EffectFunctionGroup(specifier.ToFunctionGroupId("FxFlangerClassicFunctions"), rackType, "FlangerClassic.Visible")

				.AddFunction("FlangerClassicMix"                   ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerClassicMix"))

				.AddFunction("FlangerClassicModRate"                  ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerClassicModRate"))

				.AddFunction("FlangerClassicModDepth"                 ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerClassicModDepth"))

				.AddFunction("FlangerClassicFeedback"                  ,  regularity: Defs.OnOffRegularity)
				.AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, rackType, "FlangerClassicFeedback"))

				.AddFunction("FlangerClassicCurveTriangle"            ,  regularity: Defs.OnOffRegularity)
				.AddFunction("FlangerClassicCurveSine"                ,  regularity: Defs.OnOffRegularity)
				;
		}
	}
}
