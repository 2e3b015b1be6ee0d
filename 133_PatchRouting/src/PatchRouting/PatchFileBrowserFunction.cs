/*
 * Provides a file-browser assigner function for patch files, plus helpers for the routing address
 * space. RoutingDomains fixes two slot addresses on the local node, built with 3 and 4. Its
 * GetIoDomains gathers, under both slots, the sub-domains of destination IOs whose IOIndex is 1,
 * dropping null entries. PatchFileBrowserFunction hands display input to a
 * PatchFileBrowserCommandHandler, which reports back through SendBrowseData and ReportError. It
 * also listens for showfile command details and hides the patch name when a showfile is hidden.
 * PatchDisplayNameCreator sets the names the browser shows.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PatchRouting
{
    internal class RoutingDomains
    {
        /// <summary>
        /// Static fields are set when the class is first used, reading NetManager.Instance.LocalId
        /// at that moment.
        /// </summary>
        public static readonly Address FirstSlotAddress = new Address(NetManager.Instance.LocalId, (ushort)3);
        public static readonly Address SecondSlotAddress = new Address(NetManager.Instance.LocalId, (ushort)4);

        /// <summary>
        /// IO number, compared against IOIndex (from 1), so this picks the first IO of each slot,
        /// the Input A that import resolves channels through.
        /// </summary>
        public const int IoIndex = 1;

        
        /// <summary>
        /// Returns null for every address.
        /// </summary>
        public static string GetName(Address address)
            => null;
        //======================================================================
        
        public static IEnumerable<Domain> GetIoDomains() =>
            NetManager.Instance.Domains.GetSubDomains(
                FirstSlotAddress,
                RoutingAssignerArgs.IoStyle.None,
                Signals.None)
            .Concat(
                NetManager.Instance.Domains.GetSubDomains(
                    SecondSlotAddress,
                    RoutingAssignerArgs.IoStyle.None,
                    Signals.None))
            .SelectMany(
                slot
                    => ((Slot)slot).SubDomains.Where(
                        domain
                            => domain.Address.IsDestination))
            .Where(io => ((Io)io).Address.IOIndex.Equals((ushort)IoIndex))
            .SelectMany(
                io
                    => ((Io)io)?.SubDomains)
            .WhereNotNull();

        /// <summary>
        /// The double negation reduces to: true when subHost equals the SubHost of either slot
        /// address, false otherwise.
        /// </summary>
        public static bool IsRoutingSubHost(SubHostID subHost)
            => !(!subHost.Equals((SubHostID)FirstSlotAddress.SubHost)
                &&
                !subHost.Equals((SubHostID)SecondSlotAddress.SubHost));
    }


    /// <summary>
    /// The constructor ignores its string argument, so the attribute carries no data.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }


    /// <summary>
    /// Acts as the display handler for its own file browser: the handler's output comes back
    /// through SendBrowseData and ReportError.
    /// </summary>
    internal class PatchFileBrowserFunction : AssignerFunction, IFileBrowserDisplayHandler
    {
        private readonly PatchFileBrowserCommandHandler fileBrowser;
        public PatchFileBrowserFunction(
                string name,
                AssignerRegularity regularity,
                int id,
                int subId,
                ValueEventArgs defaultValue = null,
                InputValidity inputValidity = InputValidity.InputValid,
                OutputValidity outputValidity = OutputValidity.OutputValid,
                DisplayUnits displayUnits = DisplayUnits.Normal,
                LedColourType ledColour = LedColourType.Off,
                bool enabled = true)
            : base(
                name,
                regularity,
                id,
                subId,
                DisplayAs.FileBrowser,
                defaultValue,
                inputValidity,
                outputValidity,
                displayUnits,
                ledColour,
                enabled)
        {
            // The browser is enabled, and names come from PatchDisplayNameCreator rather than raw
            // file names.
            fileBrowser = new PatchFileBrowserCommandHandler(
                displayHandler: this,
                displayNameCreator: new PatchDisplayNameCreator(),
                browserIsEnabled: true);
            fileBrowser.UpdateBrowser();
            // Each constructed function connects its own listener, so two instances would both
            // react to HideShowfile.
            ConnectShowfileCommandListener();
        }

        /// <summary>
        /// All display input goes to the browser handler unchanged.
        /// </summary>
        protected override void Input(ValueEventArgs e)
            => fileBrowser.InputFromDisplay(e);

        public void SendBrowseData(ValueEventArgs guiData)
            => SendToDisplays(guiData);

        /// <summary>
        /// Errors go out through AllSendMessage with a long duration, whereas browse data goes
        /// through SendToDisplays.
        /// </summary>
        public void ReportError(string errorStr)
            => AllSendMessage(new ErrorMsgEventArgs(errorStr, MsgAssignerArgs.StatusMessageDuration.Long));

        //----------------------------------------------------------------------

        private void ConnectShowfileCommandListener()
        {
            // Listen for Command Details commands sent to this Assigner
            var showfileCommandStatusListenerControl = new AutoEventAssignerControl(
                name: "PatchRoutingShowfileCommandStatusListener",
                regularity: AssignerRegularity.CommandDetails,
                regular: 0,
                index: 0);
            // The handler is attached before the control is assigned, so changes raised once the
            // assignment takes effect reach it.
            showfileCommandStatusListenerControl.DisplayChanged += OnShowfileCommandDetails;
            // Binds the listener to the local ShowfileCommandDetails function at RareUserAction
            // regularity, regular 0 and index 0.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(
                control: showfileCommandStatusListenerControl,
                functionName: "ShowfileCommandDetails",
                functionRegularity: AssignerRegularity.RareUserAction,
                functionRegular: 0,
                functionIndex: 0,
                functionLocation: AssignerFunctionLocation.Local);
        }

        private void OnShowfileCommandDetails(object sender, EventArgs e)
        {
            // Any other argument type or command type is ignored; only HideShowfile clears the
            // shown patch name.
            if (e is CommandDetailsValueEventArgs commandDetailsValueEventArgs &&
                    commandDetailsValueEventArgs.CmdType == CommandType.HideShowfile)
                fileBrowser.HidePatchName();
        }

        /// <summary>Generate display name from filename</summary>
        public class PatchDisplayNameCreator : DisplayNameCreator
        {
            public override void MakeDisplayName(DirItem di)
            {
                // LastIndexOf gives the position of the last dot in the name, or -1 when it has
                // none.
                SetNameAndExtension(
                    di, 
                    di.ItemName.LastIndexOf(value: '.'));
                // Directories keep their item name; files show the display name from their
                // metadata instead of the file name.
                di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
            }
        }
    }
}
