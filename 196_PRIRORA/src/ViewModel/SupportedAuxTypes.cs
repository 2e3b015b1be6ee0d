/*
 * Declares two static lists, one of assigner regularities and one of auto sections, with no logic
 * of their own. Code that reads them sees the entries in the order written here, which is not
 * alphabetical. The class has no instance state, so creating an instance gives nothing beyond the
 * shared lists.
 */
using System.Collections.Generic;

namespace ViewModel
{
    /// <summary>
    /// Holds only static fields, so instances made through the public constructor carry no state.
    /// </summary>
    internal class SupportedAuxTypes
    {
        /// <summary>
        /// Empty constructor; the static lists are initialized by the type's static initialization,
        /// not by this constructor.
        /// </summary>
        public SupportedAuxTypes()
        {
        }

        /// <summary>
        /// readonly fixes only the field reference: any code with access can still add to or remove
        /// from the List contents. The list also includes the All value alongside the specific
        /// regularities, and a Contains check on it scans entries one by one.
        /// </summary>
        public static readonly List<PRIRORA.NetworkTypes.AssignerRegularity>
            Regularities = new List<PRIRORA.NetworkTypes.AssignerRegularity>
        {
            PRIRORA.NetworkTypes.AssignerRegularity.OutputChannel,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputChannelDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputChannelHybrid,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationChannel,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputGroupHybrid,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputGroupInternal,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputObject,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationChannelHybrid,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationChannelInternal,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationGroupDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.Device,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputAuxiliary,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceChannel,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationChannelDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceGroupDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceAuxiliary,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceObjectCrosspoint,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceObject,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceObjectView,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceObjectTechView,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceControlRoom,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceTrunk,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceChannelMidiRouter,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceGroupMidiRouter,
            PRIRORA.NetworkTypes.AssignerRegularity.SourcePhysicalNetworkPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceLogicalNetworkPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceNetworkDevice,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDeviceIoBulkPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDeviceIoBulkInputPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDeviceIoBulkOutputPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDeviceIoBulkBidirPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourcePhysical,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceLogical,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceSession,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDevicePath,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceSurfaceInterface,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceTableInterface,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceManipulationSurface,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceManipulationTable,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceManipulationGroupInterface,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceManipulationConfigInterface,
            PRIRORA.NetworkTypes.AssignerRegularity.All,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationTrunkGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputTrunk,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputTrunkGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceAutomationDevice,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceAesIoPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceThirdPartyNetwork,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceChannelDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputGroupDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.DestinationTrunk,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceGroupHybrid,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceChannelHybrid,
            PRIRORA.NetworkTypes.AssignerRegularity.OutputTrunkDsp,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceTrunkGroup,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceMadiPort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceMadiDevice,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceStageBox,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDantePort,
            PRIRORA.NetworkTypes.AssignerRegularity.SourceDanteDevice };

        /// <summary>
        /// Like Regularities, the reference is fixed but the list contents can still be changed,
        /// and lookups with Contains walk the list in the order written.
        /// </summary>
        public static readonly List<PRIRORA.NetworkTypes.AutoSection>
            AutoSections = new List<PRIRORA.NetworkTypes.AutoSection>
        {
            PRIRORA.NetworkTypes.AutoSection.AudioI2S,
            PRIRORA.NetworkTypes.AutoSection.AudioI2S64,
            PRIRORA.NetworkTypes.AutoSection.AudioRokit,
            PRIRORA.NetworkTypes.AutoSection.AutomationCmd,
            PRIRORA.NetworkTypes.AutoSection.AutomationGpi,
            PRIRORA.NetworkTypes.AutoSection.AutomationGpo,
            PRIRORA.NetworkTypes.AutoSection.CMvcRouter,
            PRIRORA.NetworkTypes.AutoSection.CobraNetAudio,
            PRIRORA.NetworkTypes.AutoSection.DanteAudio,
            PRIRORA.NetworkTypes.AutoSection.DanteAudioOut,
            PRIRORA.NetworkTypes.AutoSection.DanteAudioOutDevice,
            PRIRORA.NetworkTypes.AutoSection.EnsembleAudio,
            PRIRORA.NetworkTypes.AutoSection.EvsAudioPort,
            PRIRORA.NetworkTypes.AutoSection.FeedbackInternal,
            PRIRORA.NetworkTypes.AutoSection.FeedbackTraffic,
            PRIRORA.NetworkTypes.AutoSection.FIND,
            PRIRORA.NetworkTypes.AutoSection.FindContact,
            PRIRORA.NetworkTypes.AutoSection.FindPool,
            PRIRORA.NetworkTypes.AutoSection.Hdmi,
            PRIRORA.NetworkTypes.AutoSection.Hdsdi2,
            PRIRORA.NetworkTypes.AutoSection.Hdsdi3,
            PRIRORA.NetworkTypes.AutoSection.HdsdiAudio,
            PRIRORA.NetworkTypes.AutoSection.HdsdiVideo,
            PRIRORA.NetworkTypes.AutoSection.InputAux1,
            PRIRORA.NetworkTypes.AutoSection.InputAux2,
            PRIRORA.NetworkTypes.AutoSection.InputAux3,
            PRIRORA.NetworkTypes.AutoSection.InputAux4,
            PRIRORA.NetworkTypes.AutoSection.IntercoiblinLS1,
            PRIRORA.NetworkTypes.AutoSection.IntercoiblinLS2,
            PRIRORA.NetworkTypes.AutoSection.IP,
            PRIRORA.NetworkTypes.AutoSection.IpDelayCompensation,
            PRIRORA.NetworkTypes.AutoSection.Isdn,
            PRIRORA.NetworkTypes.AutoSection.Analogue,
            PRIRORA.NetworkTypes.AutoSection.Bitio,
            PRIRORA.NetworkTypes.AutoSection.Engineer,
            PRIRORA.NetworkTypes.AutoSection.ExtMod,
            PRIRORA.NetworkTypes.AutoSection.Glink,
            PRIRORA.NetworkTypes.AutoSection.Madi,
            PRIRORA.NetworkTypes.AutoSection.MadiDevice,
            PRIRORA.NetworkTypes.AutoSection.MadiRouter,
            PRIRORA.NetworkTypes.AutoSection.MADI_O,
            PRIRORA.NetworkTypes.AutoSection.MidiPort,
            PRIRORA.NetworkTypes.AutoSection.Net_Av,
            PRIRORA.NetworkTypes.AutoSection.OutputAux1,
            PRIRORA.NetworkTypes.AutoSection.OutputAux2,
            PRIRORA.NetworkTypes.AutoSection.OutputAux3,
            PRIRORA.NetworkTypes.AutoSection.OutputAux4,
            PRIRORA.NetworkTypes.AutoSection.PoolSource,
            PRIRORA.NetworkTypes.AutoSection.LibrarySpace, };
    }
}
