/*
 * Assigner with Server and NetworkWide audio-server clients; it owns the MeterDataForwarder and
 * feeds it meter source addresses. DSP addresses arrive as a string list through one assigner
 * control, and, when DAW control is enabled, the DAW address arrives as text through a second
 * control. The host of whichever meter data service is connected, raw or forwarder, comes from
 * MeterDataServiceClientsManager events and is set as the MDM source. Each time the Server client
 * connects, the controls are bound by name to server functions. It also reports assigner
 * dictionary sizes.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.DraneNo;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;
using MeterDataServices;

using PRIRORA.MeterDataManager;
using PRIRORA.UtilsLib;
using PRIRORA;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils;

namespace PRIRORA.MeterDataManager
{
    using AssignerClient = PRIRORA.DraneNo.AssignerClient;

    public class MeterDataManagerAssigner : ConnectedAssigner, IReportsAssignerDictionarySizes
    {
        private static readonly SeverityTraceSource _severityTraceSource = new SeverityTraceSource("MeterDataManagerAssigner");

        private readonly AssignerDictionarySizeManager _assignerDictionarySizeManager;


        /// <summary>
        /// Names shared by the controls created in the constructor and CreateAssignerVariables; the
        /// DAW name is also used as its server function name.
        /// </summary>
        private const String DspMeterSourceIpAddrControlName = "DspMeterSourceIpAddresses";
        private const String DawMeterSourceIpAddrControlName = "DawMeterSourceIpAddress";
        private readonly MeterDataForwarder _meterDataForwarder;

        /// <summary>
        /// A client of the audio server, whose functions give the DSP and DAW meter sources (Server) and the
        /// connectivity mode (NetworkWide). The sources' addresses, and the host of the meter data service this
        /// manager takes its data from, go to the forwarder.
        /// </summary>
        public MeterDataManagerAssigner()
            : base(ServerLocation.Local, NetworkComponentTypeHelper.ToComponentType(NetworkDatabase.Instance.ComponentType),
                Singleton<HostNetworkInfo>.Instance,
                AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
                AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile(),
                null, false, false, false,
                new[]
                {
                    new ClientCreationInfo { ServerLocation = ServerLocation.Server, ServerNetworkComponentType = NetworkComponentType.AudioServer },
                    new ClientCreationInfo { ServerLocation = ServerLocation.NetworkWide, ServerNetworkComponentType = NetworkComponentType.AudioServer },
                })
        {
            // Made once this assigner exists: the forwarder's endpoint services assign their controls through it.
            _meterDataForwarder = new MeterDataForwarder();
            _assignerDictionarySizeManager = new AssignerDictionarySizeManager(this);

            // The controls are not stored; they are bound again by name in
            // CreateAssignerVariables.
            EventAssignerControl dspControl = new EventAssignerControl(DspMeterSourceIpAddrControlName, AssignerRegularity.Partner, 0, 0);
            dspControl.DisplayChanged += DspMeterSourceIpAddrCtrlOnDisplayChanged;
            if (Options.Options.HasDawControl)
            {
                EventAssignerControl dawControl = new EventAssignerControl(DawMeterSourceIpAddrControlName, AssignerRegularity.Partner, 0, 0);
                dawControl.DisplayChanged += DawMeterSourceIpAddrCtrlOnDisplayChanged;
            }
            // Only the Server-location client's connection triggers binding; the NetworkWide
            // client is not watched here.
            ClientForServerLocation(ServerLocation.Server).ConnectionChanged += AssignerOnConnectionChanged;

            MeterDataServiceClientsManager clientsManager = UtilsLib.Singleton<MeterDataServiceClientsManager>.Instance;
            clientsManager.RawMeterServiceHostIpChanged += MeterDataServiceEndpointHostChangedEventHandler;
            clientsManager.MeterDataForwarderServiceHostIpChanged += MeterDataForwarderServiceEndpointHostChangedEventHandler;
        }

        /// <summary>
        /// With the raw service connected, its host becomes the MDM source. With neither service
        /// connected, the source is set to IPAddress.None. With only the forwarder service
        /// connected, the address is left to the other handler.
        /// </summary>
        private void MeterDataServiceEndpointHostChangedEventHandler(object sender, MeterDataServiceEndpointHostEventArgs e)
        {
            if (UtilsLib.Singleton<PRIRORA.MeterDataManager.MeterDataServiceClientsManager>.Instance.IsConnectedToRawMeterDataService)
            {
                _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.MeterDataManager, e.MeterDataServiceHostIpAddress);
            }
            else if (!UtilsLib.Singleton<PRIRORA.MeterDataManager.MeterDataServiceClientsManager>.Instance.IsConnectedToMeterDataForwarderService)
            {
                _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.MeterDataManager, IPAddress.None);
            }
        }

        /// <summary>
        /// Mirror of the raw-service handler: it acts on the forwarder service's host and clears
        /// the source only when the raw service is also not connected.
        /// </summary>
        private void MeterDataForwarderServiceEndpointHostChangedEventHandler(object sender, MeterDataServiceEndpointHostEventArgs e)
        {
            if (UtilsLib.Singleton<PRIRORA.MeterDataManager.MeterDataServiceClientsManager>.Instance.IsConnectedToMeterDataForwarderService)
            {
                _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.MeterDataManager, e.MeterDataServiceHostIpAddress);
            }
            else if (!UtilsLib.Singleton<PRIRORA.MeterDataManager.MeterDataServiceClientsManager>.Instance.IsConnectedToRawMeterDataService)
            {
                _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.MeterDataManager, IPAddress.None);
            }
        }

        /// <summary>
        /// The list must hold exactly two addresses with redundant networks and one without. For
        /// example, one address under redundancy is logged and nothing changes. The first address
        /// goes to DspPrimary and the second to DspSecondary.
        /// </summary>
        private void DspMeterSourceIpAddrCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            StringListValueEventArgs sle = e as StringListValueEventArgs;

            if(sle == null)
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Received invalid value for DSP meter source IP addresses. {0}.", e);
                return;
            }

            List<string> addresses = sle.StringListValue;

            if (addresses == null)
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Received null list of meter source IP addresses.");
                return;
            }

            if(addresses.Count !=  (Options.Options.SupportsRedundantNetworksForDsp ? 2 : 1))
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "DspMeterSourceIpAddrCtrlOnDisplayChanged given invalid number of addresses ({0}).", addresses);
                return;
            }

            _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.DspPrimary, addresses[0]);
            if (addresses.Count > 1)
            {                
                _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.DspSecondary, addresses[1]);
            }
        }

        /// <summary>
        /// Any non-text value is logged and ignored. The text goes through the string overload, so
        /// an unparseable address becomes IPAddress.None.
        /// </summary>
        private void DawMeterSourceIpAddrCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            TextValueEventArgs tve = e as TextValueEventArgs;
            if (tve == null)
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Received invalid value for DAW meter source IP addresses. {0}.", e);
                return;
            }

            _meterDataForwarder.SetNewMeterSourceIpAddress(ForwardedMeterSource.DawControl, tve.TxtValue);
        }
        /// <summary>
        /// Rebinds the controls on every connect; a disconnect does nothing here.
        /// </summary>
        private static void AssignerOnConnectionChanged(object sender, AssignerClient.ConnectionChangedEventArgs e)
        {
            if(e.Connected)
            {
                CreateAssignerVariables();
            }
        }

        /// <summary>
        /// The DSP control is bound to the server function "ActiveDspIpAddresses"; the DAW control,
        /// only when DAW control is enabled, is bound to a server function with its own name.
        /// </summary>
        private static void CreateAssignerVariables()
        {
            AssignerLib.Assigner.TheAssigner.AssignByName(DspMeterSourceIpAddrControlName,
                                                         AssignerRegularity.Partner,
                                                         0,
                                                         AssignerControlLocation.Client,
                                                         "ActiveDspIpAddresses",
                                                         AssignerRegularity.Partner,
                                                         0,
                                                         AssignerFunctionLocation.Server);
            if (Options.Options.HasDawControl)
            {
                AssignerLib.Assigner.TheAssigner.AssignByName(DawMeterSourceIpAddrControlName,
                                                     AssignerRegularity.Partner,
                                                     0,
                                                     AssignerControlLocation.Client,
                                                     DawMeterSourceIpAddrControlName,
                                                     AssignerRegularity.Partner,
                                                     0,
                                                     AssignerFunctionLocation.Server);
            }
        }

        /// <summary>
        /// Both size methods forward through the IAssignerInternals interface to satisfy
        /// IReportsAssignerDictionarySizes.
        /// </summary>
        public int GetControlDictionarySize()
        {
            return ((IAssignerInternals)this).GetControlDictionarySize();
        }

        public int GetFunctionDictionarySize()
        {
            return ((IAssignerInternals)this).GetFunctionDictionarySize();
        }
    }
}
