/*
 * Classifies the values of AssignerRegularity by building one static HashSet per capability and
 * exposing each set through an extension method that answers "is this regularity in the set". Most
 * sets are derived from three base sets, which are the path regularities, the layerable ones and
 * the formatted ones; the rest are fixed lists or empty sets. Every set is filled once, when the
 * class is first used, and the Options flags read at that moment decide membership for the life of
 * the process. The routing and crosspoint methods combine several of these lookups into answers
 * about a source feeding a bus.
 */
using System;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using PRIRORA.UIConfig.Helpers;
using Options;

namespace PRIRORA.UIConfig
{
    /// <summary>
    /// Static field initializers run in the order they appear in the source, so a set built from
    /// another set or from an extension method must be declared below the sets it reads. Moving a
    /// base set such as formattedPathRegularities beneath a set derived from it would leave it null
    /// while the class initializes, and type initialization would then fail with an exception.
    /// Methods may sit above the fields they read, because they only run after initialization has
    /// finished.
    /// </summary>
    public static class PathRegularityConfig
    {
        /// <summary>
        /// Starts from every declared value of the enum and removes the slave regularities. Dry
        /// regularities are removed as well unless Options.Options.HasDryPaths is true when this
        /// class initializes; a later change to that flag does not rebuild the set. Enum members
        /// that share a numeric value collapse to one entry in the HashSet.
        /// </summary>
        static readonly HashSet<AssignerRegularity> pathRegularities = new HashSet<AssignerRegularity>(
            Enum.GetValues(typeof(AssignerRegularity)).Cast<AssignerRegularity>().Where(t =>
                (Options.Options.HasDryPaths || !t.IsDry())
                && !t.IsSlaveRegularity()));

        /// <summary>
        /// Hands out the backing set itself, typed as IEnumerable, and does not copy it. The
        /// layerable and formatted sets below start from this property, so it has to be initialized
        /// before them.
        /// </summary>
        public static IEnumerable<AssignerRegularity> AllPathRegularities { get { return pathRegularities; } }
        /// <summary>
        /// Runs the same dry and slave filter as pathRegularities, but over the already filtered
        /// AllPathRegularities. While the two filters match, this set holds exactly the members of
        /// pathRegularities. Many capability sets further down are built from
        /// AllLayerablePathRegularities, so changing this filter changes all of them.
        /// </summary>
        static readonly HashSet<AssignerRegularity> layerablePathRegularities = new HashSet<AssignerRegularity>(
            AllPathRegularities.Where(t =>
                (Options.Options.HasDryPaths || !t.IsDry())
                && !t.IsSlaveRegularity()));

        public static IEnumerable<AssignerRegularity> AllLayerablePathRegularities { get { return layerablePathRegularities; } }

        /// <summary>
        /// Built with the same filter as the layerable set, so it currently matches
        /// pathRegularities too. It is the base for the DSP interop, block activate, standard
        /// input, bus trim, pan, tone, cue and OSC processing block sets.
        /// </summary>
        static readonly HashSet<AssignerRegularity> formattedPathRegularities = new HashSet<AssignerRegularity>(
            AllPathRegularities.Where(t =>
                (Options.Options.HasDryPaths || !t.IsDry())
                && !t.IsSlaveRegularity()));

        public static IEnumerable<AssignerRegularity> AllFormattedPathRegularities { get { return formattedPathRegularities; } }
        /// <summary>
        /// The single-member sets from here on each back an IsX method, and each returns true only
        /// for the one listed enum value. Keeping them as sets means a member can be added later
        /// without changing the method.
        /// </summary>
        static readonly HashSet<AssignerRegularity> chanRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Chan });

        /// <summary>
        /// Returns true only for members of the formatted set, so any regularity removed by the dry
        /// or slave filter gives false.
        /// </summary>
        public static bool IsFormattedPath(this AssignerRegularity regularity)
        {
            return AllFormattedPathRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> auxRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Aux });

        public static bool IsChan(this AssignerRegularity regularity)
        {
            return chanRegularities.Contains(regularity);
        }

        public static bool IsAux(this AssignerRegularity regularity)
        {
            return auxRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> stemRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Stem });

        public static bool IsStem(this AssignerRegularity regularity)
        {
            return stemRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> masterRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Master });

        public static bool IsMaster(this AssignerRegularity regularity)
        {
            return masterRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> trackBusRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.TrackBus });

        public static bool IsTrackBus(this AssignerRegularity regularity)
        {
            return trackBusRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> mixMinusRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.MixMinus });

        public static bool IsMixMinus(this AssignerRegularity regularity)
        {
            return mixMinusRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> talkbackRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Talkback });

        public static bool IsTalkback(this AssignerRegularity regularity)
        {
            return talkbackRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> toneRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Tone });

        public static bool IsTone(this AssignerRegularity regularity)
        {
            return toneRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> identRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Ident });

        public static bool IsIdent(this AssignerRegularity regularity)
        {
            return identRegularities.Contains(regularity);
        }

        /// <summary>
        /// Nothing is added to this set, so IsDawControlPath returns false for every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> dawControlPathRegularities = new HashSet<AssignerRegularity>();

        public static bool IsDawControlPath(this AssignerRegularity regularity)
        {
            return dawControlPathRegularities.Contains(regularity);
        }

        /// <summary>
        /// A copy of the formatted set taken during initialization. It holds exactly the formatted
        /// regularities, and adding to it would not change the formatted set.
        /// </summary>
        static readonly HashSet<AssignerRegularity> dspInteropRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities);

        public static bool HasDspInterop(this AssignerRegularity regularity)
        {
            return dspInteropRegularities.Contains(regularity);
        }

        /// <summary>
        /// Path regularities with EyeconixWireless left out. If EyeconixWireless was already
        /// removed by the path filter, the Where call changes nothing.
        /// </summary>
        static readonly HashSet<AssignerRegularity> audioPathRegularities = new HashSet<AssignerRegularity>(AllPathRegularities.Where(t => t != AssignerRegularity.EyeconixWireless));

        public static bool IsAudioPath(this AssignerRegularity regularity)
        {
            return audioPathRegularities.Contains(regularity);
        }

        /// <summary>
        /// Checks the private set directly rather than going through AllPathRegularities. The
        /// result is the same, since that property returns this very set.
        /// </summary>
        public static bool IsPath(this AssignerRegularity regularity)
        {
            return pathRegularities.Contains(regularity);
        }

        public static bool IsLayerablePath(this AssignerRegularity regularity)
        {
            return layerablePathRegularities.Contains(regularity);
        }

        /// <summary>
        /// Maps each formatted regularity to the value that carries block activate. Stem and Master
        /// both become Block, TalkbackOut becomes Talkback, and every other value maps to itself.
        /// For example, if the formatted set is {Chan, Stem, Master, TalkbackOut}, this set becomes
        /// {Chan, Block, Talkback}. Stem, Master and TalkbackOut never end up in it, and duplicates
        /// from the mapping collapse to one entry.
        /// </summary>
        static readonly HashSet<AssignerRegularity> blockActivateRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities.Select(t =>
            {
                switch (t)
                {
                case AssignerRegularity.Stem:
                case AssignerRegularity.Master:
                    return AssignerRegularity.Block;
                case AssignerRegularity.TalkbackOut:
                    return AssignerRegularity.Talkback;
                default:
                    return t;
                }
            }));

        /// <summary>
        /// Because of the mapping above, asking about Stem or Master returns false. The question
        /// has to be asked with Block instead.
        /// </summary>
        public static bool HasBlockActivate(this AssignerRegularity regularity)
        {
            return blockActivateRegularities.Contains(regularity);
        }

        /// <summary>
        /// The same content as toneIdTbInjectRegularities and cueInputRegularities: formatted
        /// regularities without EyeconixWireless. Each is still a separate set, so one can later
        /// differ from the others.
        /// </summary>
        static readonly HashSet<AssignerRegularity> standardInputRegularities = new HashSet<AssignerRegularity>(
            AllFormattedPathRegularities.Where(t => t != AssignerRegularity.EyeconixWireless));
        static readonly HashSet<AssignerRegularity> vcaRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Vca });

        public static bool HasStandardInput(this AssignerRegularity regularity)
        {
            return standardInputRegularities.Contains(regularity);
        }

        /// <summary>
        /// The four bus-like regularities Chan, Aux, TrackBus and MixMinus. The intercancelling A/B
        /// input set below lists the same four values but is a separate object, so editing one does
        /// not change the other.
        /// </summary>
        static readonly HashSet<AssignerRegularity> oscControlPathRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux,
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus
            });
        static readonly HashSet<AssignerRegularity> intercancellingABInputRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux,
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus
            });
        /// <summary>
        /// Both the matrix chan set and the double input set hold only External. IsMatrixChan and
        /// HasDoubleInput therefore agree today, but each can be changed on its own.
        /// </summary>
        static readonly HashSet<AssignerRegularity> matrixChanRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.External });
        static readonly HashSet<AssignerRegularity> doubleInputRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.External });

        public static bool HasDoubleInput(this AssignerRegularity regularity)
        {
            return doubleInputRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> soloChanRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.SoloChan });

        public static bool HasIntercancellingABInputs(this AssignerRegularity regularity)
        {
            return intercancellingABInputRegularities.Contains(regularity);
        }

        /// <summary>
        /// For each layerable regularity, adds what GetSlaveRegularity returns for it. This set
        /// therefore describes the slave side of layerable paths, not the layerable values
        /// themselves, unless GetSlaveRegularity maps a value back to itself.
        /// </summary>
        static readonly HashSet<AssignerRegularity> extAndDefaultInputRegularities = new HashSet<AssignerRegularity>(
            AllLayerablePathRegularities.Select(t => t.GetSlaveRegularity()));

        public static bool HasExtAndDefaultInputs(this AssignerRegularity regularity)
        {
            return extAndDefaultInputRegularities.Contains(regularity);
        }

        /// <summary>
        /// Mono and Stereo have routable A/B inputs. Only Stereo also has a routable default input,
        /// so HasRoutableDefaultInput(Mono) is false while HasRoutableABInputs(Mono) is true.
        /// </summary>
        static readonly HashSet<AssignerRegularity> routableABInputRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Mono, AssignerRegularity.Stereo });
        static readonly HashSet<AssignerRegularity> routableDefaultInputRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.Stereo });

        public static bool HasRoutableABInputs(this AssignerRegularity regularity)
        {
            return routableABInputRegularities.Contains(regularity);
        }

        /// <summary>
        /// This set is empty, so HasRoutableOutput returns false for every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> routableOutputRegularities = new HashSet<AssignerRegularity>();

        public static bool HasRoutableDefaultInput(this AssignerRegularity regularity)
        {
            return routableDefaultInputRegularities.Contains(regularity);
        }

        public static bool HasRoutableOutput(this AssignerRegularity regularity)
        {
            return routableOutputRegularities.Contains(regularity);
        }

        /// <summary>
        /// The EQ and FFT overlay sets are separate copies of the whole layerable set, Block
        /// included if Block is layerable.
        /// </summary>
        static readonly HashSet<AssignerRegularity> eqRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> fftOverlayRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        /// <summary>
        /// Holds only MonoBusLvl and StereoBusLvl. It also decides which regularities get a movable
        /// Fader in movableProcessingElements, which is why it has to stay declared above that
        /// dictionary.
        /// </summary>
        static readonly HashSet<AssignerRegularity> dynamicsRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.MonoBusLvl, AssignerRegularity.StereoBusLvl });
        /// <summary>
        /// The layerable set with Block removed. The same filter builds many sets below, including
        /// inserts, query, momentary solo, mute safe, fader and name; each is its own copy.
        /// </summary>
        static readonly HashSet<AssignerRegularity> delayRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// Each layerable regularity is replaced by whatever ToSlaveRegularityIfAvailable returns
        /// for it, and Talkback is then added. A layerable value that maps to a different
        /// regularity is only present if some other value maps to it. The single trim and solo sets
        /// are built the same way.
        /// </summary>
        static readonly HashSet<AssignerRegularity> allPassRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Select(t => t.ToSlaveRegularityIfAvailable()).Concat(new AssignerRegularity[] { AssignerRegularity.Talkback }));
        /// <summary>
        /// Formatted regularities for which HasInput is true. HasInput is called for each member
        /// while this class initializes.
        /// </summary>
        static readonly HashSet<AssignerRegularity> busTrimRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities.Where(t => t.HasInput()));
        static readonly HashSet<AssignerRegularity> singleTrimRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Select(t => t.ToSlaveRegularityIfAvailable()).Concat(new AssignerRegularity[] { AssignerRegularity.Talkback }));
        /// <summary>
        /// The stereo input function and record return input function sets start empty and nothing
        /// adds to them. Their Has methods therefore return false for every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> stereoInputFunctionRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> recordReturnInputFunctionRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> singleInsertRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> twoInsertsRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> oneOrMoreInsertsRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> singlePolarityInvertRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> polarityInvertRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);

        public static bool HasEQ(this AssignerRegularity regularity)
        {
            return eqRegularities.Contains(regularity);
        }

        public static bool HasFFTOverlay(this AssignerRegularity regularity)
        {
            return fftOverlayRegularities.Contains(regularity);
        }

        /// <summary>
        /// Answers true only for MonoBusLvl and StereoBusLvl, whether or not they are path
        /// regularities.
        /// </summary>
        public static bool HasDynamics(this AssignerRegularity regularity)
        {
            return dynamicsRegularities.Contains(regularity);
        }

        public static bool HasDelay(this AssignerRegularity regularity)
        {
            return delayRegularities.Contains(regularity);
        }

        public static bool HasAllPass(this AssignerRegularity regularity)
        {
            return allPassRegularities.Contains(regularity);
        }

        public static bool HasSingleInsert(this AssignerRegularity regularity)
        {
            return singleInsertRegularities.Contains(regularity);
        }

        public static bool HasTwoInserts(this AssignerRegularity regularity)
        {
            return twoInsertsRegularities.Contains(regularity);
        }

        public static bool HasOneOrMoreInserts(this AssignerRegularity regularity)
        {
            return oneOrMoreInsertsRegularities.Contains(regularity);
        }

        public static bool HasBusTrim(this AssignerRegularity regularity)
        {
            return busTrimRegularities.Contains(regularity);
        }

        public static bool HasSingleTrim(this AssignerRegularity regularity)
        {
            return singleTrimRegularities.Contains(regularity);
        }

        public static bool HasStereoInputFunctions(this AssignerRegularity regularity)
        {
            return stereoInputFunctionRegularities.Contains(regularity);
        }

        public static bool HasRecordReturnInputFunctions(this AssignerRegularity regularity)
        {
            return recordReturnInputFunctionRegularities.Contains(regularity);
        }

        public static bool HasSinglePolarityInvert(this AssignerRegularity regularity)
        {
            return singlePolarityInvertRegularities.Contains(regularity);
        }

        public static bool HasPolarityInvert(this AssignerRegularity regularity)
        {
            return polarityInvertRegularities.Contains(regularity);
        }

        /// <summary>
        /// Regularities whose crosspoints feed Aux buses. The list includes Aux itself, the mono
        /// and stereo aux levels, the sixteen control room values A to P, the Spacemap aux-side
        /// values and ExternalMix. RoutesToAuxes and RoutesToBusRegularity read it.
        /// </summary>
        static readonly HashSet<AssignerRegularity> auxRoutingRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Aux,
                AssignerRegularity.MonoAuxLvl,
                AssignerRegularity.StereoAuxLvl,
                AssignerRegularity.ControlRoomA,
                AssignerRegularity.ControlRoomB,
                AssignerRegularity.ControlRoomC,
                AssignerRegularity.ControlRoomD,
                AssignerRegularity.ControlRoomE,
                AssignerRegularity.ControlRoomF,
                AssignerRegularity.ControlRoomG,
                AssignerRegularity.ControlRoomH,
                AssignerRegularity.ControlRoomI,
                AssignerRegularity.ControlRoomJ,
                AssignerRegularity.ControlRoomK,
                AssignerRegularity.ControlRoomL,
                AssignerRegularity.ControlRoomM,
                AssignerRegularity.ControlRoomN,
                AssignerRegularity.ControlRoomO,
                AssignerRegularity.ControlRoomP,
                AssignerRegularity.SpacemapAux,
                AssignerRegularity.SpacemapSection,
                AssignerRegularity.SpacemapBed,
                AssignerRegularity.SpacemapFoldDown,
                AssignerRegularity.ExternalMix
            });
        /// <summary>
        /// Sources that route to Stem buses. SpacemapStem is in this set but not in
        /// auxRoutingRegularities, so a Spacemap regularity can route to one bus type and not
        /// another.
        /// </summary>
        static readonly HashSet<AssignerRegularity> stemRoutingRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Stem,
                AssignerRegularity.MonoStemLvl,
                AssignerRegularity.StereoStemLvl,
                AssignerRegularity.SpacemapStem
            });
        static readonly HashSet<AssignerRegularity> masterRoutingRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Master,
                AssignerRegularity.MonoMasterLvl,
                AssignerRegularity.StereoMasterLvl,
                AssignerRegularity.SpacemapMaster
            });
        /// <summary>
        /// Only the crosspoint level regularity is a TrackBus routing source. TrackBus itself is
        /// not in this set, so RoutesToTrackBusses(TrackBus) is false unless includeGroupingMasters
        /// makes it true.
        /// </summary>
        static readonly HashSet<AssignerRegularity> trackBusRoutingRegularities =
            new HashSet<AssignerRegularity>(new[] { AssignerRegularity.TrackBusCrosspointLevel });
        static readonly HashSet<AssignerRegularity> mixMinusRoutingRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.MixMinusCrosspointLevel });
        /// <summary>
        /// MixMinus is the only subtractive source. It is not a member of
        /// mixMinusRoutingRegularities, so RoutesToMixMinuses(MixMinus) and
        /// RoutesToMixMinusesSubtractively(MixMinus) give different answers.
        /// </summary>
        static readonly HashSet<AssignerRegularity> subtractiveMixMinusRoutingRegularities = new HashSet<AssignerRegularity>(new[] { AssignerRegularity.MixMinus });

        /// <summary>
        /// With includeGroupingMasters false, this is a plain membership test. When it is true, a
        /// VCA also counts as a source through IsGroupMasterForRoutesToBusRegularity. As the sets
        /// are declared, that extra test is false because perBusLevelRegularities is empty. The
        /// four RoutesTo methods below follow the same pattern for their own bus types.
        /// </summary>
        public static bool RoutesToAuxes(this AssignerRegularity regularity, bool includeGroupingMasters = false)
        {
            return auxRoutingRegularities.Contains(regularity)
                   || (includeGroupingMasters && regularity.IsGroupMasterForRoutesToBusRegularity(AssignerRegularity.Aux));
        }

        public static bool RoutesToStems(this AssignerRegularity regularity, bool includeGroupingMasters = false)
        {
            return stemRoutingRegularities.Contains(regularity) || (includeGroupingMasters
                && regularity.IsGroupMasterForRoutesToBusRegularity(AssignerRegularity.Stem));
        }

        public static bool RoutesToMasters(this AssignerRegularity regularity, bool includeGroupingMasters = false)
        {
            return masterRoutingRegularities.Contains(regularity) || (includeGroupingMasters
                && regularity.IsGroupMasterForRoutesToBusRegularity(AssignerRegularity.Master));
        }

        public static bool RoutesToTrackBusses(this AssignerRegularity regularity, bool includeGroupingMasters = false)
        {
            return trackBusRoutingRegularities.Contains(regularity) || (includeGroupingMasters
                && regularity.IsGroupMasterForRoutesToBusRegularity(AssignerRegularity.TrackBus));
        }

        public static bool RoutesToMixMinuses(this AssignerRegularity regularity, bool includeGroupingMasters = false)
        {
            return mixMinusRoutingRegularities.Contains(regularity) || (includeGroupingMasters
                && regularity.IsGroupMasterForRoutesToBusRegularity(AssignerRegularity.MixMinus));
        }

        /// <summary>
        /// Has no grouping master option: membership in the subtractive set is the whole answer.
        /// </summary>
        public static bool RoutesToMixMinusesSubtractively(this AssignerRegularity regularity)
        {
            return subtractiveMixMinusRoutingRegularities.Contains(regularity);
        }

        /// <summary>
        /// The mute group controlled and VCA controlled sets are empty, so ControlledByMuteGroups
        /// and ControlledByVcas return false for every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> muteGroupControlledRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> vcaControlledRegularities = new HashSet<AssignerRegularity>();
        /// <summary>
        /// The production automation and AFV sets both hold the layerable regularities other than
        /// Block.
        /// </summary>
        static readonly HashSet<AssignerRegularity> productionAutomationControlledRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> afvControlledRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));

        public static bool IsVca(this AssignerRegularity regularity)
        {
            return vcaRegularities.Contains(regularity);
        }

        public static bool IsMatrixChan(this AssignerRegularity regularity)
        {
            return matrixChanRegularities.Contains(regularity);
        }

        public static bool IsSoloChan(this AssignerRegularity regularity)
        {
            return soloChanRegularities.Contains(regularity);
        }

        /// <summary>
        /// Always false while muteGroupControlledRegularities stays empty.
        /// </summary>
        public static bool ControlledByMuteGroups(this AssignerRegularity regularity)
        {
            return muteGroupControlledRegularities.Contains(regularity);
        }

        public static bool ControlledByVcas(this AssignerRegularity regularity)
        {
            return vcaControlledRegularities.Contains(regularity);
        }

        public static bool ControlledByProductionAutomation(this AssignerRegularity regularity)
        {
            return productionAutomationControlledRegularities.Contains(regularity);
        }

        public static bool ControlledByAfv(this AssignerRegularity regularity)
        {
            return afvControlledRegularities.Contains(regularity);
        }

        /// <summary>
        /// The five bus types that RoutesToBusRegularity knows how to dispatch on. A value added
        /// here also needs a matching branch in that method, or it reaches the assertion there.
        /// </summary>
        static readonly HashSet<AssignerRegularity> busRoutingDestRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Aux,
                AssignerRegularity.Stem,
                AssignerRegularity.Master,
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus
            });

        /// <summary>
        /// Returns the backing set of the five bus destinations without copying it.
        /// </summary>
        public static IEnumerable<AssignerRegularity> AllBusRoutingDestRegularities { get { return busRoutingDestRegularities; } }
        /// <summary>
        /// Each per-bus and per-bus-type set for level, pan and feed point starts empty, as do the
        /// default feed point, mute follow and control enable sets. The HasX...AsBusRoutingDest
        /// methods that read them therefore return false for every bus regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> perBusLevelRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusTypeLevelRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusPanRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusTypePanRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusFeedPointRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusTypeFeedPointRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> defaultFeedPointRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> muteFollowRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> perBusControlEnableRegularities = new HashSet<AssignerRegularity>();

        /// <summary>
        /// The busRegularity parameter name marks the value as a destination, not a source. The
        /// same naming is used by the per-bus methods below.
        /// </summary>
        public static bool IsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return busRoutingDestRegularities.Contains(busRegularity);
        }

        /// <summary>
        /// Both IsGroupMasterForRoutesToBusRegularity and HasCrosspointGainControlToBusRegularity
        /// depend on this answer. While the set is empty, neither can return true through it.
        /// </summary>
        public static bool HasPerBusLevelAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusLevelRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusTypeLevelAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusTypeLevelRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusPanAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusPanRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusTypePanAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusTypePanRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusFeedPointAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusFeedPointRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusTypeFeedPointAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusTypeFeedPointRegularities.Contains(busRegularity);
        }

        public static bool HasDefaultFeedPointAsRoutingDest(this AssignerRegularity busRegularity)
        {
            return defaultFeedPointRegularities.Contains(busRegularity);
        }

        public static bool HasMuteFollowAsBusRoutingDest(this AssignerRegularity busRegularity)
        {
            return muteFollowRegularities.Contains(busRegularity);
        }

        public static bool HasPerBusControlEnableAsRoutingDest(this AssignerRegularity busRegularity)
        {
            return perBusControlEnableRegularities.Contains(busRegularity);
        }

        /// <summary>
        /// Asks whether sourceRegularity feeds the bus type that busRegularity names. A
        /// busRegularity that is not one of the five destinations gives false straight away.
        /// Otherwise the first matching IsX test picks the RoutesTo method. For example, a source
        /// of MonoAuxLvl with a bus of Aux goes through IsAux to RoutesToAuxes and returns true.
        /// Grouping masters are never included on this path, because each RoutesTo call uses the
        /// default false.
        /// </summary>
        public static bool RoutesToBusRegularity(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            if (busRegularity.IsBusRoutingDest())
            {
                if (busRegularity.IsAux())
                {
                    return sourceRegularity.RoutesToAuxes();
                }
                if (busRegularity.IsStem())
                {
                    return sourceRegularity.RoutesToStems();
                }
                if (busRegularity.IsMaster())
                {
                    return sourceRegularity.RoutesToMasters();
                }
                if (busRegularity.IsMixMinus())
                {
                    return sourceRegularity.RoutesToMixMinuses();
                }
                if (busRegularity.IsTrackBus())
                {
                    return sourceRegularity.RoutesToTrackBusses();
                }
                // Control reaches here only when busRegularity is in busRoutingDestRegularities
                // but none of the branches above matches. With the five current destinations each
                // having a branch, that cannot happen.
                PriroraAssert.Assert(false, "PathRegularityConfig.RoutesToBusRegularity: Consider adding Bus regularity: " + busRegularity);
            }
            // Returned for any regularity that is not a bus routing destination, and for any case
            // that continues past the assertion.
            return false;
        }

        /// <summary>
        /// All three conditions must hold: the HasBusSendGainGrouping option is on at call time,
        /// the source is Vca, and the bus type has a per-bus level. Unlike the sets, the option is
        /// read on every call.
        /// </summary>
        public static bool IsGroupMasterForRoutesToBusRegularity(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            return Options.Options.HasBusSendGainGrouping && sourceRegularity.IsVca() && busRegularity.HasPerBusLevelAsBusRoutingDest();
        }

        /// <summary>
        /// Gain control needs both crosspoint control and a per-bus level on the bus type. While
        /// perBusLevelRegularities is empty this returns false for every pair.
        /// </summary>
        public static bool HasCrosspointGainControlToBusRegularity(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            return sourceRegularity.HasCrosspointControlToBusRegularity(busRegularity) && busRegularity.HasPerBusLevelAsBusRoutingDest();
        }

        /// <summary>
        /// A direct route or a VCA grouping master is enough. Because RoutesToBusRegularity only
        /// does a direct lookup, the grouping path is added here by its own call.
        /// </summary>
        public static bool HasCrosspointControlToBusRegularity(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            return sourceRegularity.RoutesToBusRegularity(busRegularity) || sourceRegularity.IsGroupMasterForRoutesToBusRegularity(busRegularity);
        }

        /// <summary>
        /// Pan control needs a direct route, since grouping masters do not count here, and a
        /// per-bus pan on the bus type. With perBusPanRegularities empty, this returns false.
        /// </summary>
        public static bool HasCrosspointPanControlToBusRegularity(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            return sourceRegularity.RoutesToBusRegularity(busRegularity) && busRegularity.HasPerBusPanAsBusRoutingDest();
        }

        /// <summary>
        /// Starts as a copy of AllPathRegularities, and the collection initializer then calls Add
        /// for each listed value. Any listed value that is already a path regularity is ignored by
        /// HashSet.Add, so the set is the union of the two.
        /// </summary>
        static readonly HashSet<AssignerRegularity> channelNameOptionRegularities = new HashSet<AssignerRegularity>(AllPathRegularities)
        {
            AssignerRegularity.Ident,
            AssignerRegularity.Mono,
            AssignerRegularity.Stereo,
            AssignerRegularity.External,
            AssignerRegularity.MonoStemLvl,
            AssignerRegularity.StereoStemLvl,
            AssignerRegularity.SpacemapStem,
            AssignerRegularity.SpacemapFoldDown,
            AssignerRegularity.EyeconixWireless,
            AssignerRegularity.MonoMasterLvl,
            AssignerRegularity.StereoMasterLvl,
            AssignerRegularity.SpacemapMaster,
            AssignerRegularity.MonoInSpacemapBus1,
            AssignerRegularity.MonoInSpacemapBus2
        };

        public static bool HasChannelNameOption(this AssignerRegularity regularity)
        {
            return channelNameOptionRegularities.Contains(regularity);
        }

        /// <summary>
        /// A fixed list of nine regularities. It does not depend on the Options flags, so a value
        /// listed here answers true even when the path filter has removed it.
        /// </summary>
        static readonly HashSet<AssignerRegularity> offlineIoIndicationRegularities = new HashSet<AssignerRegularity>
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux,
                AssignerRegularity.SoloChan,
                AssignerRegularity.Stem,
                AssignerRegularity.Talkback,
                AssignerRegularity.TalkbackOut,
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus,
                AssignerRegularity.ExternalMix
            };

        public static bool HasOfflineIoIndicationOption(this AssignerRegularity regularity)
        {
            return offlineIoIndicationRegularities.Contains(regularity);
        }

        /// <summary>
        /// Pan is the one element that can be moved by default. Each dictionary entry below gets
        /// its own copy of this set, so changing an entry's set does not change this one or any
        /// other entry.
        /// </summary>
        static readonly HashSet<ProcessingOrderElement> defaultMovableProcessingElements = new HashSet<ProcessingOrderElement>(new[] { ProcessingOrderElement.Pan });

        /// <summary>
        /// Maps each path regularity to the processing elements that can be moved on it. MonoBusLvl
        /// and StereoBusLvl get {Fader, Pan}, but only if they are path regularities; every other
        /// path regularity gets {Pan}. The keys come from a HashSet and are therefore unique, so
        /// ToDictionary does not hit a duplicate key.
        /// </summary>
        static readonly Dictionary<AssignerRegularity, HashSet<ProcessingOrderElement>> movableProcessingElements =
            AllPathRegularities.ToDictionary(t => t, t =>
                {
                    return new HashSet<ProcessingOrderElement>(dynamicsRegularities.Contains(t)
                        ? new HashSet<ProcessingOrderElement>
                        {
                            ProcessingOrderElement.Fader,
                            ProcessingOrderElement.Pan
                        }
                        : defaultMovableProcessingElements);
                });

        /// <summary>
        /// A regularity that is not a key, meaning one that is not a path regularity, gives false
        /// for every element instead of throwing.
        /// </summary>
        public static bool HasMovableProcessingElement(this AssignerRegularity regularity, ProcessingOrderElement processingOrderElement)
        {
            HashSet<ProcessingOrderElement> ret;
            // TryGetValue comes first, so ret is only read when the lookup succeeded.
            return movableProcessingElements.TryGetValue(regularity, out ret) && ret.Contains(processingOrderElement);
        }

        /// <summary>
        /// Reads a set declared just below this method. That is fine, because the method can only
        /// run once every static field has been initialized.
        /// </summary>
        public static bool HasPathLiveIndicator(this AssignerRegularity regularity)
        {
            return pathLiveIndicatorRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> pathLiveIndicatorRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Stem,
                AssignerRegularity.MonoStemLvl,
                AssignerRegularity.StereoStemLvl,
                AssignerRegularity.SpacemapStem,
            });

        /// <summary>
        /// The backfeed control set mixes bus-level, Spacemap, master, mono and stereo in-bus, and
        /// talkback regularities. It is not the same as backfeedBusRegularities; for example,
        /// Talkback is only in this one and Stem is only in the other.
        /// </summary>
        public static bool HasBackfeedControl(this AssignerRegularity regularity)
        {
            return backfeedControlRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> backfeedControlRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.MonoBusLvl,
                AssignerRegularity.StereoBusLvl,
                AssignerRegularity.SpacemapAux,
                AssignerRegularity.SpacemapSection,
                AssignerRegularity.SpacemapBed,
                AssignerRegularity.SpacemapMaster,
                AssignerRegularity.Master,
                AssignerRegularity.MonoMasterLvl,
                AssignerRegularity.StereoMasterLvl,
                AssignerRegularity.MonoInBus1Lvl,
                AssignerRegularity.MonoInBus2Lvl,
                AssignerRegularity.StereoInBusLvl,
                AssignerRegularity.TalkbackOut,
                AssignerRegularity.Talkback
            });

        /// <summary>
        /// Asks whether the regularity is itself a backfeed bus. It does not ask whether it has a
        /// backfeed control; HasBackfeedControl answers that.
        /// </summary>
        public static bool IsBackfeedBusRegularity(this AssignerRegularity regularity)
        {
            return backfeedBusRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> backfeedBusRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Stem,
                AssignerRegularity.MonoStemLvl,
                AssignerRegularity.StereoStemLvl,
                AssignerRegularity.SpacemapAux,
                AssignerRegularity.SpacemapSection,
                AssignerRegularity.SpacemapBed,
                AssignerRegularity.SpacemapStem,
                AssignerRegularity.Master,
                AssignerRegularity.MonoMasterLvl,
                AssignerRegularity.StereoMasterLvl,
                AssignerRegularity.SpacemapMaster,
                AssignerRegularity.MonoInBus1Lvl,
                AssignerRegularity.MonoInBus2Lvl,
                AssignerRegularity.StereoInBusLvl,
                AssignerRegularity.MonoInSpacemapBus1,
                AssignerRegularity.MonoInSpacemapBus2,
                AssignerRegularity.SpacemapFoldDown
            });

        /// <summary>
        /// Only Eyeconix has a static quick control assignment.
        /// </summary>
        public static bool HasStaticQuickControlAssignment(this AssignerRegularity regularity)
        {
            return staticQuickControlAssignmentRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> staticQuickControlAssignmentRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Eyeconix,
            });

        /// <summary>
        /// Uses the Chan, Aux, TrackBus and MixMinus set declared near the top of the class.
        /// </summary>
        public static bool IsOscControlPath(this AssignerRegularity regularity)
        {
            return oscControlPathRegularities.Contains(regularity);
        }

        /// <summary>
        /// The query, momentary solo, configurable solo, mute safe, mute lock, talkback inject and
        /// group assign, fader dim, auto-solo dim, auto mix and auto mix-minus remove sets all hold
        /// the layerable regularities other than Block, each as a separate copy.
        /// </summary>
        static readonly HashSet<AssignerRegularity> queryRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// Built the same way as the all-pass set: layerable regularities mapped through
        /// ToSlaveRegularityIfAvailable, plus Talkback. Because momentarySoloRegularities is built
        /// differently, HasSolo and HasMomentarySolo can disagree about a single regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> soloRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Select(t => t.ToSlaveRegularityIfAvailable()).Concat(new AssignerRegularity[] { AssignerRegularity.Talkback }));
        static readonly HashSet<AssignerRegularity> momentarySoloRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> configurableSoloRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// The AFL/PFL and mute sets keep the layerable regularities for which HasOutput is true.
        /// HasOutput is called on each of them while this class initializes.
        /// </summary>
        static readonly HashSet<AssignerRegularity> aflPflRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t.HasOutput()));
        /// <summary>
        /// The solo in place set is empty, so HasSoloInPlace returns false for every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> soloInPlaceRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> muteRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t.HasOutput()));
        static readonly HashSet<AssignerRegularity> muteSafeRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> muteLockRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> talkbackInjectRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> talkbackGroupAssignRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> faderDimRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> faderAutoSoloDimRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// The fader-to-zero function set is empty, so HasFaderToZeroFunction returns false for
        /// every regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> faderToZeroFunctionRegularities = new HashSet<AssignerRegularity>();
        static readonly HashSet<AssignerRegularity> autoMixRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// Unlike most layerable-based sets nearby, this one keeps Block when Block is layerable.
        /// The snapshot protect, DAW control and dynamic automation sets below do the same.
        /// </summary>
        static readonly HashSet<AssignerRegularity> configurableDirectOutRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> autoMixMinusRemoveRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));

        public static bool HasPathEventControl(this AssignerRegularity regularity)
        {
            return pathEventControlRegularities.Contains(regularity);
        }

        /// <summary>
        /// Declared after the method that reads it. That works because static initialization
        /// finishes before any method can run.
        /// </summary>
        static readonly HashSet<AssignerRegularity> pathEventControlRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> snapshotProtectRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> dawControlFunctionRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> dawControlMeterRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> dynamicAutomationRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);

        public static bool HasQuery(this AssignerRegularity regularity)
        {
            return queryRegularities.Contains(regularity);
        }

        public static bool HasSolo(this AssignerRegularity regularity)
        {
            return soloRegularities.Contains(regularity);
        }

        /// <summary>
        /// Reports momentary solo only when the regularity also has solo. For example, a value in
        /// momentarySoloRegularities but missing from soloRegularities returns false and sets
        /// hasMomentarySolo to false as well.
        /// </summary>
        public static bool HasSolo(this AssignerRegularity regularity, out bool hasMomentarySolo)
        {
            bool hasSolo = regularity.HasSolo();
            hasMomentarySolo = hasSolo && regularity.HasMomentarySolo();
            return hasSolo;
        }

        public static bool HasMomentarySolo(this AssignerRegularity regularity)
        {
            return momentarySoloRegularities.Contains(regularity);
        }

        public static bool HasConfigurableSolo(this AssignerRegularity regularity)
        {
            return configurableSoloRegularities.Contains(regularity);
        }

        public static bool HasAflPfl(this AssignerRegularity regularity)
        {
            return aflPflRegularities.Contains(regularity);
        }

        public static bool HasSoloInPlace(this AssignerRegularity regularity)
        {
            return soloInPlaceRegularities.Contains(regularity);
        }

        public static bool HasMute(this AssignerRegularity regularity)
        {
            return muteRegularities.Contains(regularity);
        }

        public static bool HasMuteSafe(this AssignerRegularity regularity)
        {
            return muteSafeRegularities.Contains(regularity);
        }

        public static bool HasMuteLock(this AssignerRegularity regularity)
        {
            return muteLockRegularities.Contains(regularity);
        }

        public static bool HasTalkbackInject(this AssignerRegularity regularity)
        {
            return talkbackInjectRegularities.Contains(regularity);
        }

        public static bool HasTalkbackGroupAssign(this AssignerRegularity regularity)
        {
            return talkbackGroupAssignRegularities.Contains(regularity);
        }

        /// <summary>
        /// Checks against a single value directly instead of through a set: only ExternalMix has a
        /// GPI mute/dim link.
        /// </summary>
        public static bool HasGpiMuteDimLink(this AssignerRegularity regularity)
        {
            return AssignerRegularity.ExternalMix == regularity;
        }

        public static bool HasFaderDim(this AssignerRegularity regularity)
        {
            return faderDimRegularities.Contains(regularity);
        }

        public static bool HasFaderAutoSoloDim(this AssignerRegularity regularity)
        {
            return faderAutoSoloDimRegularities.Contains(regularity);
        }

        public static bool HasFaderToZeroFunction(this AssignerRegularity regularity)
        {
            return faderToZeroFunctionRegularities.Contains(regularity);
        }

        public static bool HasAutoMix(this AssignerRegularity regularity)
        {
            return autoMixRegularities.Contains(regularity);
        }

        public static bool HasConfigurableDirectOut(this AssignerRegularity regularity)
        {
            return configurableDirectOutRegularities.Contains(regularity);
        }

        public static bool HasDirectOutMute(this AssignerRegularity regularity)
        {
            return directOutMuteRegularities.Contains(regularity);
        }

        public static bool HasPan(this AssignerRegularity regularity)
        {
            return panRegularities.Contains(regularity);
        }

        public static bool HasInputReorder(this AssignerRegularity regularity)
        {
            return inputReorderRegularities.Contains(regularity);
        }

        public static bool HasInputReorderEnable(this AssignerRegularity regularity)
        {
            return inputReorderEnableRegularities.Contains(regularity);
        }

        public static bool HasFormatAwareInputTrim(this AssignerRegularity regularity)
        {
            return formatAwareInputTrimRegularities.Contains(regularity);
        }

        public static bool HasToneIdTbInject(this AssignerRegularity regularity)
        {
            return toneIdTbInjectRegularities.Contains(regularity);
        }

        public static bool HasInputTone(this AssignerRegularity regularity)
        {
            return inputToneRegularities.Contains(regularity);
        }

        /// <summary>
        /// Formatted regularities without EyeconixWireless and without dry ones. The dry test only
        /// changes the result when HasDryPaths was true at initialization, since otherwise the
        /// formatted set already has no dry values.
        /// </summary>
        static readonly HashSet<AssignerRegularity> panRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities.Where(regularity =>
            regularity != AssignerRegularity.EyeconixWireless
                && !regularity.IsDry()));
        /// <summary>
        /// The input reorder set and the reorder enable set are separate copies of the whole
        /// layerable set.
        /// </summary>
        static readonly HashSet<AssignerRegularity> inputReorderRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);
        static readonly HashSet<AssignerRegularity> inputReorderEnableRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities);

        public static bool HasCueInput(this AssignerRegularity regularity)
        {
            return cueInputRegularities.Contains(regularity);
        }

        public static bool HasAutoCue(this AssignerRegularity regularity)
        {
            return autoCueRegularities.Contains(regularity);
        }

        public static bool HasFader(this AssignerRegularity regularity)
        {
            return faderRegularities.Contains(regularity);
        }

        public static bool HasSecondFader(this AssignerRegularity regularity)
        {
            return secondFaderRegularities.Contains(regularity);
        }

        public static bool HasNameFunction(this AssignerRegularity regularity)
        {
            return nameFunctionRegularities.Contains(regularity);
        }

        public static bool HasEyeconix(this AssignerRegularity regularity)
        {
            return eyeconixRegularities.Contains(regularity);
        }

        public static bool HasColourFunction(this AssignerRegularity regularity)
        {
            return colourFunctionRegularities.Contains(regularity);
        }

        public static bool HasAutoMixMinusRemove(this AssignerRegularity regularity)
        {
            return autoMixMinusRemoveRegularities.Contains(regularity);
        }

        /// <summary>
        /// The format-aware input trim, input tone, auto cue, fader, second fader, name, Eyeconix,
        /// colour and direct out mute sets each hold the layerable regularities other than Block.
        /// They have to stay declared before any static field initializer that calls their Has
        /// methods.
        /// </summary>
        static readonly HashSet<AssignerRegularity> formatAwareInputTrimRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        /// <summary>
        /// The tone/ID/talkback inject and cue input sets hold the formatted regularities without
        /// EyeconixWireless, the same content as standardInputRegularities.
        /// </summary>
        static readonly HashSet<AssignerRegularity> toneIdTbInjectRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities.Where(t => t != AssignerRegularity.EyeconixWireless));
        static readonly HashSet<AssignerRegularity> inputToneRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> cueInputRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities.Where(t => t != AssignerRegularity.EyeconixWireless));
        static readonly HashSet<AssignerRegularity> autoCueRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> faderRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> secondFaderRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> nameFunctionRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> eyeconixRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> colourFunctionRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));
        static readonly HashSet<AssignerRegularity> directOutMuteRegularities = new HashSet<AssignerRegularity>(AllLayerablePathRegularities.Where(t => t != AssignerRegularity.Block));

        public static bool HasSnapshotProtect(this AssignerRegularity regularity)
        {
            return snapshotProtectRegularities.Contains(regularity);
        }

        public static bool HasDawControlFunctions(this AssignerRegularity regularity)
        {
            return dawControlFunctionRegularities.Contains(regularity);
        }

        public  static bool HasDawControlMeters(this AssignerRegularity regularity)
        {
            return dawControlMeterRegularities.Contains(regularity);
        }

        /// <summary>
        /// By default this is a plain membership test. With includeDawMeters false, regularities
        /// that also have DAW control meters, meaning every layerable one, are left out. For
        /// example, Chan gives true by default but false with includeDawMeters false when Chan is
        /// layerable.
        /// </summary>
        public static bool HasMeter(this AssignerRegularity regularity, bool includeDawMeters = true)
        {
            return meterRegularities.Contains(regularity) && (includeDawMeters || !regularity.HasDawControlMeters());
        }

        /// <summary>
        /// A fixed list of eight regularities. It does not depend on the Options flags, so HasMeter
        /// can be true for a regularity that is not a path regularity.
        /// </summary>
        static readonly HashSet<AssignerRegularity> meterRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux,
                AssignerRegularity.Stem,
                AssignerRegularity.Master,
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus,
                AssignerRegularity.ExternalMix,
                AssignerRegularity.Vca
            });

        /// <summary>
        /// Built with HasMeter's default includeDawMeters true, so it holds the path regularities
        /// that are also in meterRegularities. Both sets it reads, meterRegularities and
        /// dawControlMeterRegularities, are declared above it, as static initialization order
        /// requires.
        /// </summary>
        static readonly HashSet<AssignerRegularity> meterBridgePathRegularities = new HashSet<AssignerRegularity>(AllPathRegularities.Where(t => t.HasMeter()));

        /// <summary>
        /// Returns the backing set of meter bridge path regularities without copying it.
        /// </summary>
        public static IEnumerable<AssignerRegularity> AllMeterBridgePathRegularities { get { return meterBridgePathRegularities; } }

        public static bool HasDynamicAutomation(this AssignerRegularity regularity)
        {
            return dynamicAutomationRegularities.Contains(regularity);
        }

        /// <summary>
        /// A separate copy of the formatted set.
        /// </summary>
        static readonly HashSet<AssignerRegularity> oscProcessingBlockRegularities = new HashSet<AssignerRegularity>(AllFormattedPathRegularities);

        public static bool HasOscProcessingBlock(this AssignerRegularity regularity)
        {
            return oscProcessingBlockRegularities.Contains(regularity);
        }

        /// <summary>
        /// The dedicated Lisa, Spacemap and generic OSC control sets are fixed lists that do not
        /// overlap: TrackBus and MixMinus are only in the Spacemap list, while Eyeconix and Vca are
        /// only in the generic list.
        /// </summary>
        static readonly HashSet<AssignerRegularity> lisaOscControlRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux,
                AssignerRegularity.SoloChan,
                AssignerRegularity.Stem,
                AssignerRegularity.Master,
                AssignerRegularity.Talkback,
                AssignerRegularity.TalkbackOut,
                AssignerRegularity.ExternalMix
            });

        public static bool HasDedicatedLisaOscControls(this AssignerRegularity regularity)
        {
            return lisaOscControlRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> spacemapOscControlRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.TrackBus,
                AssignerRegularity.MixMinus,
                AssignerRegularity.MonoInBus1Lvl,
                AssignerRegularity.MonoInBus2Lvl,
                AssignerRegularity.StereoInBusLvl,
                AssignerRegularity.MonoInSpacemapBus1,
                AssignerRegularity.MonoInSpacemapBus2
            });

        public static bool HasDedicatedSpacemapOscControls(this AssignerRegularity regularity)
        {
            return spacemapOscControlRegularities.Contains(regularity);
        }

        static readonly HashSet<AssignerRegularity> genericOscControlRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Eyeconix,
                AssignerRegularity.Vca
            });

        public static bool HasDedictatedGenericOscControls(this AssignerRegularity regularity)
        {
            return genericOscControlRegularities.Contains(regularity);
        }

        /// <summary>
        /// Only Chan and Aux may copy their send pans from the path's main pans.
        /// </summary>
        static readonly HashSet<AssignerRegularity> copySendPansRegularities = new HashSet<AssignerRegularity>(new[]
            {
                AssignerRegularity.Chan,
                AssignerRegularity.Aux
            });

        public static bool HasCopySendPansFromPathMainPans(this AssignerRegularity regularity)
        {
            return copySendPansRegularities.Contains(regularity);
        }

        /// <summary>
        /// Requires that the source has its own pan and has crosspoint pan control to the bus. That
        /// pan control in turn needs a per-bus pan on the bus type, so this returns false while
        /// perBusPanRegularities is empty.
        /// </summary>
        public static bool HasCopyMainPanToSendPan(this AssignerRegularity sourceRegularity, AssignerRegularity busRegularity)
        {
            return sourceRegularity.HasPan() && sourceRegularity.HasCrosspointPanControlToBusRegularity(busRegularity);
        }
    }
}
