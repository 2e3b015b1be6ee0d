/*
 * Defines the serialisable base class for prepare-event arguments, which carry display metadata
 * for a value: input and output validity, display style, base LED colour, units, candidate legends
 * and the set of surface ids that have touched it. Subclasses are registered in two places.
 * ProtoInclude tags on the class serve protobuf-net, and a static type set, returned through the
 * KnownType method and extendable at run time, serves DataContract serialisation. Its helpers pick
 * the longest legend that fits a character limit, with optional compaction of the shortest legend
 * as a fallback, and build diagnostic strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.OSC;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.NetworkTypes {
	// Each ProtoInclude number identifies one subtype on the wire, so a number must stay bound to
	// its type and must not be reused; changing one would stop existing encoded data from decoding
	// as that subtype. The included numbers run from 100 to 230 and so stay clear of this class's
	// own ProtoMember fields 1 to 7. Their order among the attributes does not matter. KnownType
	// names the static GetKnownTypes method, which DataContract serialisation calls to learn the
	// derived types; that list is kept separately from these tags.
	[ProtoContract]
	[KnownType("GetKnownTypes")]
	[ProtoInclude(197, typeof(EnumPrepareEventArgs<TfAnalyserGraph>))]
	[ProtoInclude(198, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionFormatComponentSwitchMode>))]
	[ProtoInclude(199, typeof(EnumPrepareEventArgs<AutomationMode>))]
	[ProtoInclude(194, typeof(EnumPrepareEventArgs<TfAnalyserFftLength>))]
	[ProtoInclude(195, typeof(EnumPrepareEventArgs<TfAnalyserIrDisplayMode>))]
	[ProtoInclude(196, typeof(EnumPrepareEventArgs<TfAnalyserAveragingMode>))]
	[ProtoInclude(203, typeof(EnumPrepareEventArgs<SnmpPrivacyProtocol>))]
	[ProtoInclude(204, typeof(EnumPrepareEventArgs<SnmpAuthenticationProtocol>))]
	[ProtoInclude(205, typeof(EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>))]
	[ProtoInclude(200, typeof(EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>))]
	[ProtoInclude(201, typeof(EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>))]
	[ProtoInclude(202, typeof(EnumPrepareEventArgs<IODevice.PhysicalPortMode>))]
	[ProtoInclude(193, typeof(EnumPrepareEventArgs<AutoPanLfoShape>))]
	[ProtoInclude(184, typeof(EnumPrepareEventArgs<AmbisonicsNormalisation>))]
	[ProtoInclude(185, typeof(EnumPrepareEventArgs<IODevice.BlacklightPortMode>))]
	[ProtoInclude(186, typeof(EnumPrepareEventArgs<DawAutoMode>))]
	[ProtoInclude(181, typeof(EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>))]
	[ProtoInclude(182, typeof(EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>))]
	[ProtoInclude(183, typeof(EnumPrepareEventArgs<AmbisonicsComponentOrdering>))]
	[ProtoInclude(190, typeof(EnumPrepareEventArgs<AmbisonicsOrder>))]
	[ProtoInclude(191, typeof(EnumPrepareEventArgs<AmbisonicsDecoderMode>))]
	[ProtoInclude(192, typeof(EnumPrepareEventArgs<PathSelectMode>))]
	[ProtoInclude(187, typeof(EnumPrepareEventArgs<HibernationState>))]
	[ProtoInclude(188, typeof(EnumPrepareEventArgs<HibernationSource>))]
	[ProtoInclude(189, typeof(EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>))]
	[ProtoInclude(206, typeof(EnumPrepareEventArgs<ScreenID>))]
	[ProtoInclude(223, typeof(EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>))]
	[ProtoInclude(224, typeof(EnumPrepareEventArgs<NcUc1GraphicsMode>))]
	[ProtoInclude(225, typeof(EnumPrepareEventArgs<AudioProcessingPack>))]
	[ProtoInclude(220, typeof(EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>))]
	[ProtoInclude(221, typeof(EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>))]
	[ProtoInclude(222, typeof(EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>))]
	[ProtoInclude(229, typeof(EnumPrepareEventArgs<Prirora12ClockSource>))]
	[ProtoInclude(230, typeof(EnumPrepareEventArgs<Prirora12LoopbackSource>))]
	[ProtoInclude(226, typeof(EnumPrepareEventArgs<TileScreenSaverState>))]
	[ProtoInclude(227, typeof(EnumPrepareEventArgs<DigitalAudioProtocol>))]
	[ProtoInclude(228, typeof(EnumPrepareEventArgs<PeakMeterBehaviour>))]
	[ProtoInclude(219, typeof(EnumPrepareEventArgs<DawAutoStatus>))]
	[ProtoInclude(210, typeof(EnumPrepareEventArgs<FftOverlayPathFeedPoint>))]
	[ProtoInclude(211, typeof(EnumPrepareEventArgs<FftOverlayControllerType>))]
	[ProtoInclude(212, typeof(EnumPrepareEventArgs<FftOverlaySectionFeedPoint>))]
	[ProtoInclude(207, typeof(EnumPrepareEventArgs<DeviceListSortingType>))]
	[ProtoInclude(208, typeof(EnumPrepareEventArgs<DynamicEqTriggerMode>))]
	[ProtoInclude(209, typeof(EncryptedTextPrepareEventArgs))]
	[ProtoInclude(216, typeof(ScrollPrepareEventArgs))]
	[ProtoInclude(217, typeof(EnumPrepareEventArgs<NucleusXGraphicsLowZoneMode>))]
	[ProtoInclude(218, typeof(EnumPrepareEventArgs<NcGraphicsTopMode>))]
	[ProtoInclude(213, typeof(EnumPrepareEventArgs<BlitzerNominalRatio>))]
	[ProtoInclude(214, typeof(EnumPrepareEventArgs<OscDeviceType>))]
	[ProtoInclude(215, typeof(EnumPrepareEventArgs<SoftKeyFunctionType>))]
	[ProtoInclude(180, typeof(EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>))]
	[DataContract]
	[ProtoInclude(100, typeof(RealPrepareEventArgs))]
	[ProtoInclude(127, typeof(EnumPrepareEventArgs<BusCompRelease>))]
	[ProtoInclude(169, typeof(EnumPrepareEventArgs<KvmDisplayConnections>))]
	[ProtoInclude(105, typeof(ProcessingOrderPrepareEventArgs))]
	[ProtoInclude(106, typeof(EnumPrepareEventArgs<DelayMode>))]
	[ProtoInclude(104, typeof(MeterGraphPrepareEventArgs))]
	[ProtoInclude(101, typeof(IntPrepareEventArgs))]
	[ProtoInclude(102, typeof(MeterPrepareEventArgs))]
	[ProtoInclude(134, typeof(EnumPrepareEventArgs<SoloChannelDirectInput>))]
	[ProtoInclude(133, typeof(EnumPrepareEventArgs<StereoChannelMonoMode>))]
	[ProtoInclude(135, typeof(EnumPrepareEventArgs<QueryMode>))]
	[ProtoInclude(137, typeof(EnumPrepareEventArgs<StereoMonitoringLegChoice>))]
	[ProtoInclude(136, typeof(EnumPrepareEventArgs<ShowMode>))]
	[ProtoInclude(129, typeof(EnumPrepareEventArgs<MasterTileMuteUserMode>))]
	[ProtoInclude(128, typeof(EnumPrepareEventArgs<BusCompRatio>))]
	[ProtoInclude(130, typeof(EnumPrepareEventArgs<PannerDownmix>))]
	[ProtoInclude(132, typeof(EnumPrepareEventArgs<PhysicalModel>))]
	[ProtoInclude(131, typeof(EnumPrepareEventArgs<PathLabelLcd>))]
	[ProtoInclude(117, typeof(EnumPrepareEventArgs<PhaseScopeMeterType>))]
	[ProtoInclude(116, typeof(EnumPrepareEventArgs<PhaseScopeLeqIntegration>))]
	[ProtoInclude(118, typeof(EnumPrepareEventArgs<PhaseScopePeakHoldTime>))]
	[ProtoInclude(120, typeof(EnumPrepareEventArgs<SoloBusToFeed>))]
	[ProtoInclude(119, typeof(EnumPrepareEventArgs<ReverbHallERType>))]
	[ProtoInclude(112, typeof(EnumPrepareEventArgs<ChannelSource>))]
	[ProtoInclude(111, typeof(EnumPrepareEventArgs<AnalogueInputMode>))]
	[ProtoInclude(113, typeof(EnumPrepareEventArgs<ConnectivityMode>))]
	[ProtoInclude(115, typeof(EnumPrepareEventArgs<PathMainSoloFeedPoint>))]
	[ProtoInclude(114, typeof(EnumPrepareEventArgs<NoteValue>))]
	[ProtoInclude(110, typeof(EnumPrepareEventArgs<eFrameRate>))]
	[ProtoInclude(126, typeof(EnumPrepareEventArgs<BusCompAttack>))]
	[ProtoInclude(109, typeof(EnumPrepareEventArgs<LedColourType>))]
	[ProtoInclude(107, typeof(EnumPrepareEventArgs<SampleRate>))]
	[ProtoInclude(108, typeof(EnumPrepareEventArgs<UnitsSystem>))]
	[ProtoInclude(122, typeof(EnumPrepareEventArgs<CueManagerMode>))]
	[ProtoInclude(121, typeof(EnumPrepareEventArgs<SyncSource>))]
	[ProtoInclude(123, typeof(EnumPrepareEventArgs<AutomationSceneRecallMode>))]
	[ProtoInclude(125, typeof(EnumPrepareEventArgs<Model>))]
	[ProtoInclude(124, typeof(EnumPrepareEventArgs<BacklightColour>))]
	[ProtoInclude(163, typeof(EnumPrepareEventArgs<SwapMode>))]
	[ProtoInclude(162, typeof(EnumPrepareEventArgs<LoudnessMeterMode>))]
	[ProtoInclude(164, typeof(EnumPrepareEventArgs<LoudnessDisplayMode>))]
	[ProtoInclude(166, typeof(EnumPrepareEventArgs<LoudnessMeterScaleMax>))]
	[ProtoInclude(165, typeof(EnumPrepareEventArgs<LoudnessUnitsStyle>))]
	[ProtoInclude(161, typeof(EnumPrepareEventArgs<MultiBandCompSoloSource>))]
	[ProtoInclude(157, typeof(LissajousGraphPrepareEventArgs))]
	[ProtoInclude(156, typeof(TimecodeSourcePrepareEventArgs))]
	[ProtoInclude(158, typeof(JellyfishGraphPrepareEventArgs))]
	[ProtoInclude(160, typeof(RegularityRegularPrepareEventArgs))]
	[ProtoInclude(159, typeof(EnumPrepareEventArgs<RedundancyRank>))]
	[ProtoInclude(176, typeof(EnumPrepareEventArgs<DawType>))]
	[ProtoInclude(175, typeof(EnumPrepareEventArgs<TransmissionMode>))]
	[ProtoInclude(177, typeof(EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>))]
	[ProtoInclude(179, typeof(EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>))]
	[ProtoInclude(178, typeof(DeltaPrepareEventArgs))]
	[ProtoInclude(174, typeof(EnumPrepareEventArgs<VideoFormat>))]
	[ProtoInclude(170, typeof(EnumPrepareEventArgs<MonitorSectionId>))]
	[ProtoInclude(168, typeof(EnumPrepareEventArgs<FaderFeelMode>))]
	[ProtoInclude(171, typeof(EnumPrepareEventArgs<PathProcessingLocation>))]
	[ProtoInclude(173, typeof(EnumPrepareEventArgs<PathNumberingScheme>))]
	[ProtoInclude(172, typeof(EnumPrepareEventArgs<PathLinkMode>))]
	[ProtoInclude(145, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorSoloSource>))]
	[ProtoInclude(144, typeof(EnumPrepareEventArgs<GeneratorFunction>))]
	[ProtoInclude(146, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorMonitorSource>))]
	[ProtoInclude(148, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorSource>))]
	[ProtoInclude(147, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorMode>))]
	[ProtoInclude(143, typeof(EnumPrepareEventArgs<StereoIdentGainOption>))]
	[ProtoInclude(139, typeof(EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>))]
	[ProtoInclude(138, typeof(EnumPrepareEventArgs<BassManagementFilterOrder>))]
	[ProtoInclude(140, typeof(EnumPrepareEventArgs<AutoBpmSignalType>))]
	[ProtoInclude(142, typeof(EnumPrepareEventArgs<StereoIdentType>))]
	[ProtoInclude(141, typeof(EnumPrepareEventArgs<DynamicsFilterType>))]
	[ProtoInclude(151, typeof(EnumPrepareEventArgs<MiscLevelMode>))]
	[ProtoInclude(150, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionPFLSource>))]
	[ProtoInclude(149, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionAFLSource>))]
	[ProtoInclude(154, typeof(BusFeedPrepareEventArgs))]
	[ProtoInclude(153, typeof(EnumPrepareEventArgs<PathFaderType>))]
	[ProtoInclude(152, typeof(EnumPrepareEventArgs<DownMixerAttenuation>))]
	public class PrepareEventArgs : AssignerArgs, ICloneable {
		// Starts every field at an explicit unknown or NotSet value, so an instance that nobody
		// fills in reports unknown state rather than the first member of each enum. TouchedBy
		// starts null, which IsTouched treats the same as an empty set.
		public PrepareEventArgs() {
			InputValid = InputValidity.InputValidUnknown;
			OutputValid = OutputValidity.OutputValidUnknown;
			DisplayAs = DisplayAs.DisplayAsUnknown;
			BaseColour = LedColourType.NotSet;
			DisplayUnits = DisplayUnits.DisplayUnitsUnknown;
			TouchedBy = null;
		}

		// A single set shared by all instances. It holds the subtypes offered to DataContract
		// serialisation, including some that have no ProtoInclude tag on this class. AddKnownTypes
		// and GetKnownTypes lock on the set itself, and being a HashSet it silently ignores
		// duplicate entries.
		static readonly HashSet<Type> s_knownTypes = new HashSet<Type> {
			typeof(RealPrepareEventArgs),
			typeof(IntPrepareEventArgs),
			typeof(MeterPrepareEventArgs),
			typeof(MeterPrepareEventArgs.DspPeakSourceInfo),
			typeof(MeterGraphPrepareEventArgs),
			typeof(ProcessingOrderPrepareEventArgs),
			typeof(EnumPrepareEventArgs),
			typeof(EnumPrepareEventArgs<DelayMode>),
			typeof(EnumPrepareEventArgs<SampleRate>),
			typeof(EnumPrepareEventArgs<UnitsSystem>),
			typeof(EnumPrepareEventArgs<LedColourType>),
			typeof(EnumPrepareEventArgs<eFrameRate>),
			typeof(EnumPrepareEventArgs<AnalogueInputMode>),
			typeof(EnumPrepareEventArgs<ChannelSource>),
			typeof(EnumPrepareEventArgs<ConnectivityMode>),
			typeof(EnumPrepareEventArgs<NoteValue>),
			typeof(EnumPrepareEventArgs<PathMainSoloFeedPoint>),
			typeof(EnumPrepareEventArgs<PhaseScopeLeqIntegration>),
			typeof(EnumPrepareEventArgs<PhaseScopeMeterType>),
			typeof(EnumPrepareEventArgs<PhaseScopePeakHoldTime>),
			typeof(EnumPrepareEventArgs<ReverbHallERType>),
			typeof(EnumPrepareEventArgs<SoloBusToFeed>),
			typeof(EnumPrepareEventArgs<SyncSource>),
			typeof(EnumPrepareEventArgs<CueManagerMode>),
			typeof(EnumPrepareEventArgs<AutomationSceneRecallMode>),
			typeof(EnumPrepareEventArgs<BacklightColour>),
			typeof(EnumPrepareEventArgs<Model>),
			typeof(EnumPrepareEventArgs<BusCompAttack>),
			typeof(EnumPrepareEventArgs<BusCompRelease>),
			typeof(EnumPrepareEventArgs<BusCompRatio>),
			typeof(EnumPrepareEventArgs<MasterTileMuteUserMode>),
			typeof(EnumPrepareEventArgs<PannerDownmix>),
			typeof(EnumPrepareEventArgs<PathLabelLcd>),
			typeof(EnumPrepareEventArgs<PathProcessingLocation>),
			typeof(EnumPrepareEventArgs<PhysicalModel>),
			typeof(EnumPrepareEventArgs<StereoChannelMonoMode>),
			typeof(EnumPrepareEventArgs<SoloChannelDirectInput>),
			typeof(EnumPrepareEventArgs<QueryMode>),
			typeof(EnumPrepareEventArgs<ShowMode>),
			typeof(EnumPrepareEventArgs<StereoMonitoringLegChoice>),
			typeof(EnumPrepareEventArgs<BassManagementFilterOrder>),
			typeof(EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>),
			typeof(EnumPrepareEventArgs<AutoBpmSignalType>),
			typeof(EnumPrepareEventArgs<DynamicsFilterType>),
			typeof(EnumPrepareEventArgs<StereoIdentType>),
			typeof(EnumPrepareEventArgs<StereoIdentGainOption>),
			typeof(EnumPrepareEventArgs<GeneratorFunction>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorSoloSource>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorMonitorSource>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorMode>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorSource>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionAFLSource>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionPFLSource>),
			typeof(EnumPrepareEventArgs<MiscLevelMode>),
			typeof(EnumPrepareEventArgs<DownMixerAttenuation>),
			typeof(EnumPrepareEventArgs<PathFaderType>),
			typeof(BusFeedPrepareEventArgs),
			typeof(TimecodeSourcePrepareEventArgs),
			typeof(LissajousGraphPrepareEventArgs),
			typeof(JellyfishGraphPrepareEventArgs),
			typeof(EnumPrepareEventArgs<RedundancyRank>),
			typeof(RegularityRegularPrepareEventArgs),
			typeof(EnumPrepareEventArgs<MultiBandCompSoloSource>),
			typeof(EnumPrepareEventArgs<LoudnessMeterMode>),
			typeof(EnumPrepareEventArgs<SwapMode>),
			typeof(EnumPrepareEventArgs<LoudnessDisplayMode>),
			typeof(EnumPrepareEventArgs<LoudnessUnitsStyle>),
			typeof(EnumPrepareEventArgs<LoudnessMeterScaleMax>),
			typeof(EnumPrepareEventArgs<FaderFeelMode>),
			typeof(EnumPrepareEventArgs<KvmDisplayConnections>),
			typeof(RestrictedRealPrepareEventArgs),
			typeof(EnumPrepareEventArgs<MonitorSectionId>),
			typeof(EnumPrepareEventArgs<PathLinkMode>),
			typeof(EnumPrepareEventArgs<PathNumberingScheme>),
			typeof(EnumPrepareEventArgs<VideoFormat>),
			typeof(EnumPrepareEventArgs<TransmissionMode>),
			typeof(EnumPrepareEventArgs<DawType>),
			typeof(EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>),
			typeof(DeltaPrepareEventArgs),
			typeof(EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>),
			typeof(EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>),
			typeof(EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>),
			typeof(EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>),
			typeof(EnumPrepareEventArgs<AmbisonicsComponentOrdering>),
			typeof(EnumPrepareEventArgs<AmbisonicsNormalisation>),
			typeof(EnumPrepareEventArgs<IODevice.BlacklightPortMode>),
			typeof(EnumPrepareEventArgs<DawAutoMode>),
			typeof(EnumPrepareEventArgs<HibernationState>),
			typeof(EnumPrepareEventArgs<HibernationSource>),
			typeof(EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>),
			typeof(EnumPrepareEventArgs<AmbisonicsOrder>),
			typeof(EnumPrepareEventArgs<AmbisonicsDecoderMode>),
			typeof(EnumPrepareEventArgs<PathSelectMode>),
			typeof(EnumPrepareEventArgs<AutoPanLfoShape>),
			typeof(EnumPrepareEventArgs<TfAnalyserFftLength>),
			typeof(EnumPrepareEventArgs<TfAnalyserIrDisplayMode>),
			typeof(EnumPrepareEventArgs<TfAnalyserAveragingMode>),
			typeof(EnumPrepareEventArgs<TfAnalyserGraph>),
			typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionFormatComponentSwitchMode>),
			typeof(EnumPrepareEventArgs<AutomationMode>),
			typeof(EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>),
			typeof(EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>),
			typeof(EnumPrepareEventArgs<IODevice.PhysicalPortMode>),
			typeof(EnumPrepareEventArgs<SnmpPrivacyProtocol>),
			typeof(EnumPrepareEventArgs<SnmpAuthenticationProtocol>),
			typeof(EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>),
			typeof(EnumPrepareEventArgs<ScreenID>),
			typeof(EnumPrepareEventArgs<DeviceListSortingType>),
			typeof(EnumPrepareEventArgs<DynamicEqTriggerMode>),
			typeof(EncryptedTextPrepareEventArgs),
			typeof(EnumPrepareEventArgs<FftOverlayPathFeedPoint>),
			typeof(EnumPrepareEventArgs<FftOverlayControllerType>),
			typeof(EnumPrepareEventArgs<FftOverlaySectionFeedPoint>),
			typeof(EnumPrepareEventArgs<BlitzerNominalRatio>),
			typeof(EnumPrepareEventArgs<OscDeviceType>),
			typeof(EnumPrepareEventArgs<SoftKeyFunctionType>),
			typeof(ScrollPrepareEventArgs),
			typeof(EnumPrepareEventArgs<NucleusXGraphicsLowZoneMode>),
			typeof(EnumPrepareEventArgs<NcGraphicsTopMode>),
			typeof(EnumPrepareEventArgs<DawAutoStatus>),
			typeof(EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>),
			typeof(EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>),
			typeof(DelayedValueRealPrepareEventArgs),
			typeof(EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>),
			typeof(EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>),
			typeof(EnumPrepareEventArgs<NcUc1GraphicsMode>),
			typeof(SendScrollReceiveRealPrepareEventArgs),
			typeof(EnumPrepareEventArgs<AudioProcessingPack>),
			typeof(EnumPrepareEventArgs<TileScreenSaverState>),
			typeof(EnumPrepareEventArgs<DigitalAudioProtocol>),
			typeof(EnumPrepareEventArgs<PeakMeterBehaviour>),
			typeof(EnumPrepareEventArgs<Prirora12ClockSource>),
			typeof(EnumPrepareEventArgs<Prirora12LoopbackSource>),
		};

		// Lets other code register extra subtypes at run time. Both the array and every element
		// must be non-null, which the asserts check. The set is changed only under the same lock
		// that GetKnownTypes takes, and adding a type that is already present has no effect.
		public static void AddKnownTypes(params Type[] types) {
			PriroraAssert.Assert(types != null);
			PriroraAssert.Assert(PriroraAssert.ForAll(types, type => type != null));
			lock (s_knownTypes) {
				s_knownTypes.AddRange(types);
			}
		}

		// The lock covers only reading the reference. The caller receives the live shared set, not
		// a copy, and enumerates it outside the lock.
		public static IEnumerable<Type> GetKnownTypes() {
			lock (s_knownTypes) {
				return s_knownTypes;
			}
		}

		/// only intended to be set from a derived class used for a speciic range of values
		[DataMember]
		[ProtoMember(1)] public InputValidity InputValid { get; set; }

		/// only intended to be set from a derived class used for a speciic range of values
		[DataMember]
		[ProtoMember(2)] public OutputValidity OutputValid { get; set; }

		// Display style for the value. It starts as DisplayAsUnknown and is carried as protobuf
		// field 3.
		[DataMember]
		[ProtoMember(3)] public DisplayAs DisplayAs { get; set; }

		// Base LED colour. It starts as NotSet and is carried as protobuf field 4.
		[DataMember]
		[ProtoMember(4)] public LedColourType BaseColour { get; set; }

		// Units to show with the value. It starts as DisplayUnitsUnknown and is carried as
		// protobuf field 5.
		[ProtoMember(5)][DataMember] public DisplayUnits DisplayUnits { get; set; }

		// Alternative labels of differing lengths; LegendNotLongerThan chooses among them. A null
		// array yields an empty legend. Each element must be non-null, because its Length is read.
		[DataMember]
		[ProtoMember(6)] public string[] Legends { get; set; }

		// Ids of the surfaces touching the value, stored as short and shown as SurfaceId in
		// diagnostics. A null set and an empty set both mean untouched.
		[DataMember]
		[ProtoMember(7)] public HashSet<short> TouchedBy { get; set; }

		// True only when TouchedBy is non-null and holds at least one id.
		public bool IsTouched
		{
			get
			{
				// Reads the property once into a local, so the null check and Count act on the
				// same set even if TouchedBy is reassigned between them.
				var touchedBy = TouchedBy;
				return touchedBy != null && touchedBy.Count > 0;
			}
		}

		// A limit of int.MaxValue lets every legend fit, so this returns the longest non-empty
		// legend, the first one found when several tie. It never compacts, and it returns an empty
		// string when Legends is null, empty or holds only empty strings.
		public string LongestLegend() {
			return LegendNotLongerThan(int.MaxValue);
		}

		// Applies the static selection to this instance's Legends. Compaction stays off unless the
		// caller asks for it.
		public string LegendNotLongerThan(int maxChars, bool compactLegendIfRequired = false) {
			return LegendNotLongerThan(Legends, maxChars, compactLegendIfRequired);
		}

		// Makes a single pass over the array and then chooses in priority order. For example, with
		// {"Frequency", "Freq", "F"}: a limit of 5 gives "Freq", a limit of 3 gives "F", and a
		// limit of 0 gives an empty string. With compaction on, a limit of 0 instead gives
		// Compact("F", 0).
		public static string LegendNotLongerThan(string[] legends, int maxChars, bool compactLegendIfRequired = false) {
			if( legends == null ) {
				return string.Empty;
			}

			// longestLen starts at 0, so an empty legend can never be chosen as the longest
			// fitting one. The strict comparison keeps the earlier of two fitting legends of equal
			// length.
			string longestUnderMaxLen = null;
			string shortest = null;
			int longestLen = 0;
			// Starting at int.MaxValue lets the first legend always become the initial shortest.
			// The strict comparison then keeps the earliest of equally short legends.
			int shortestLen = int.MaxValue;
			var legendCount = legends.Length;
			// Tracks the best fitting legend and the overall shortest legend in the same loop, so
			// the array is walked only once.
			for( var i = 0; i < legendCount; i++ ) {
				var legend = legends[i];
				var len = legend.Length;
				// A legend must both beat the current best length and fit within maxChars. A
				// longer legend that exceeds the limit is skipped without resetting the best so
				// far.
				if( len > longestLen && len <= maxChars ) {
					longestUnderMaxLen = legend;
					longestLen = len;
				}
				// The shortest legend is tracked whatever maxChars is, because it is used only as
				// the compaction fallback when nothing fits.
				if( len < shortestLen ) {
					shortest = legend;
					shortestLen = len;
				}
			}

			// A legend that fits unchanged always wins over compaction.
			if( longestUnderMaxLen != null ) {
				return longestUnderMaxLen;
			}

			// shortest is null only when the array is empty. Otherwise the shortest legend is
			// handed to Compact together with the same limit.
			if( compactLegendIfRequired && shortest != null ) {
				return StringHelperFunctions.Compact(shortest, maxChars);
			}
			// Reached when nothing fits and compaction is off, or when the array is empty.
			return string.Empty;
		}

		// A null set yields an empty string, so callers can pass TouchedBy directly.
		public static string TouchedByDiagString(HashSet<short> touchedBy) {
			if( touchedBy == null ) {
				return "";
			}

			// Appends each id cast to SurfaceId, so defined values appear by name and undefined
			// ones as numbers, with no separator between them. The order follows HashSet
			// enumeration, so it is not guaranteed to match the order in which ids were added.
			return touchedBy.Aggregate("", (current, surfaceId) => current + (SurfaceId)surfaceId);
		}

		// Appends this class's fields, space-separated, after the base class text. Legends always
		// appear inside brackets. The TouchedBy part is left out entirely when the set is null,
		// and shows as empty brackets when the set is empty.
		public override string ToString() {
			return 
				base.ToString() + " " +
				InputValid + " " + 
				OutputValid + " " + 
				DisplayAs + " " + 
				BaseColour + " " + 
				DisplayUnits + " " + 
				"[" + Legends.AsString() + "] " + 
				(TouchedBy == null ? "" : "[" + TouchedByDiagString(TouchedBy) + "]");
		}
	}
}
