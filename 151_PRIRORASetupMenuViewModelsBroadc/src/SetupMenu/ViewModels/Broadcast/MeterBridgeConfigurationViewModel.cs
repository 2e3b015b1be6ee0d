/*
 * Holds several helpers for the broadcast setup menu. Extension methods decide whether a Dante
 * device view model is the same device as a remote device or a device-information record,
 * comparing classification and name. A send-only assigner control sends a press followed by a
 * release. A file-browser filter keeps directories and only those offline configuration files
 * whose client type matches the last one reported. A builder turns bay view models into a meter
 * bridge configuration, and a dictionary-backed collection routes FX rack-slot updates to the node
 * for the rack that owns the slot.
 */
using System.Linq;

namespace SetupMenu.ViewModels.Broadcast
{
    internal static class DanteDeviceMatchExtensions
    {
        /// <summary>
        /// A match needs equal classifications first; only then are the names compared. A null
        /// device, or a null anywhere along the property chain, gives false.
        /// </summary>
        public static bool Matches(this PRIRORA.DraneNo.IODevice.ViewModels.DanteDeviceViewModel device, PRIRORA.IONet.ViewModels.Remotes.RemoteDeviceViewModel remoteDevice)
        {
            if (ClassificationsMatch(device?.Classification, remoteDevice?.Classification))
            {
                return NamesMatch(device?.Name?.InputText, remoteDevice?.DeviceDomain?.Name);
            }
            return false;
        }
        /// <summary>
        /// Same rule as the overload above, but the name comes straight from the device information
        /// rather than from its device domain.
        /// </summary>
        public static bool Matches(this PRIRORA.DraneNo.IODevice.ViewModels.DanteDeviceViewModel device, PRIRORA.NetworkTypes.IODevice.DanteDeviceInformation deviceInformation)
        {
            if (ClassificationsMatch(device?.Classification, deviceInformation?.Classification))
            {
                return NamesMatch(device?.Name?.InputText, deviceInformation?.Name);
            }
            return false;
        }
        /// <summary>
        /// Either argument null yields false, so two null classifications never match. Otherwise it
        /// uses the classification type's own Equals.
        /// </summary>
        private static bool ClassificationsMatch(PRIRORA.NetworkTypes.IODevice.Classification first, PRIRORA.NetworkTypes.IODevice.Classification second)
        {
            if (first == null)
            {
                return false;
            }
            if (second == null)
            {
                return false;
            }
            return first.Equals(second);
        }
        /// <summary>
        /// Either name null yields false. The comparison is exact and case-sensitive, so "Stage
        /// Box" and "stage box" do not match.
        /// </summary>
        private static bool NamesMatch(string first, string second)
        {
            if (first == null)
            {
                return false;
            }
            if (second == null)
            {
                return false;
            }
            return first == second;
        }
    }
    internal class RebuildHardwareConfigControl : PRIRORA.AssignerLib.SendOnlyAssignerControl
    {
        public RebuildHardwareConfigControl()
            : base("RebuildHardwareConfigControl", PRIRORA.NetworkTypes.AssignerRegularity.Global, PRIRORA.NetworkTypes.AssignerRegularityHelper.Min(PRIRORA.NetworkTypes.AssignerRegularity.Global), 0)
        {
        }
        /// <summary>
        /// Press is always sent before Release, so receivers see a complete switch press. When
        /// InputValid is false, nothing is sent at all.
        /// </summary>
        public void PressAndRelease()
        {
            if (base.InputValid)
            {
                Send(PRIRORA.NetworkTypes.SwitchValueEventArgs.Press);
                Send(PRIRORA.NetworkTypes.SwitchValueEventArgs.Release);
            }
        }
    }
    /// <summary>
    /// Filters file-system nodes by the client data type last received through
    /// OnClientDataTypeChanged. Until that happens, clientType holds the enum's default value.
    /// </summary>
    internal class OfflineConfigClientTypeFilter : PRIRORA.UIFramework.FileBrowser.IFileSystemTreeNodeFilter
    {
        private PRIRORA.NetworkTypes.ClientDataType clientType;
        public event System.EventHandler FilterParametersChanged;
        /// <summary>
        /// Builds and returns a new list in input order and leaves the passed sequence untouched.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PRIRORA.UIFramework.FileBrowser.FileSystemNodeViewModel> GetFilteredNodes(System.Collections.Generic.IEnumerable<PRIRORA.UIFramework.FileBrowser.FileSystemNodeViewModel> theNodes)
        {
            System.Collections.Generic.List<PRIRORA.UIFramework.FileBrowser.FileSystemNodeViewModel> collection = new System.Collections.Generic.List<PRIRORA.UIFramework.FileBrowser.FileSystemNodeViewModel>();
            foreach (PRIRORA.UIFramework.FileBrowser.FileSystemNodeViewModel theNode in theNodes)
            {
                // Directories are always kept, whatever the client type.
                if (theNode.IsDir)
                {
                    collection.Add(theNode);
                }
                else
                {
                    // A file is kept only when its metadata is offline-config metadata with a
                    // matching client type; files carrying any other metadata, or none, are
                    // dropped.
                    PRIRORA.UIFramework.FileBrowser.OfflineConfigFsNodeMetadataViewModel offlineConfigFsNodeMetadataViewModel = theNode.Metadata as PRIRORA.UIFramework.FileBrowser.OfflineConfigFsNodeMetadataViewModel;
                    if (offlineConfigFsNodeMetadataViewModel != null && offlineConfigFsNodeMetadataViewModel.ClientType == clientType)
                    {
                        collection.Add(theNode);
                    }
                }
            }
            return collection;
        }
        /// <summary>
        /// Stores the new type first, so any handler reacting to FilterParametersChanged already
        /// filters with it.
        /// </summary>
        public void OnClientDataTypeChanged(object sender, PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig.ClientDataTypeEventArgs e)
        {
            this.clientType = e.DataType;
            // Copying the delegate to a local before the null check keeps the call from failing if
            // the last handler unsubscribes in between.
            System.EventHandler eventHandler = this.FilterParametersChanged;
            if (eventHandler != null)
            {
                eventHandler(this, System.EventArgs.Empty);
            }
        }
    }
    /// <summary>
    /// Turns the bay view models into one BayConfig per bay, keeping their input order.
    /// </summary>
    internal static class MeterBridgeConfigurationBuilder
    {
        public static PRIRORA.NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration Build(System.Collections.Generic.IEnumerable<PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.MeterBridgeConfigBayViewModel> bayViewModels)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(bayViewModels != null);
            // The sequence is enumerated once into an array, and its length sizes bayConfigs.
            PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.MeterBridgeConfigBayViewModel[] bays = bayViewModels.ToArray();
            PRIRORA.NetworkTypes.MeterBridgeConfig.BayConfig[] bayConfigs = new PRIRORA.NetworkTypes.MeterBridgeConfig.BayConfig[bays.Length];
            for (int i = 0; i < bays.Length; i++)
            {
                PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.MeterBridgeConfigBayViewModel meterBridgeConfigBayViewModel = bays[i];
                // Bay numbers are one-based, so the view model at index 0 becomes bay 1 and index
                // 2 becomes bay 3.
                int bayNumber = i + 1;
                System.Collections.Generic.List<PRIRORA.NetworkTypes.MeterBridgeConfig.SlotConfig> slots = new System.Collections.Generic.List<PRIRORA.NetworkTypes.MeterBridgeConfig.SlotConfig>();
                for (int j = 0; j < meterBridgeConfigBayViewModel.MeterSlotViewModels.Count; j++)
                {
                    // Only Path and Fx slot types produce a SlotConfig; any other slot type is
                    // skipped without error.
                    switch (meterBridgeConfigBayViewModel.MeterSlotViewModels[j].CurrentSlotType)
                    {
                        case PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.MeterSlotType.Path:
                            // A path slot whose regularity is zero is left out, so a bay can end
                            // up with fewer slot configs than slot view models, or with none.
                            if (meterBridgeConfigBayViewModel.MeterSlotViewModels[j].PathVm.Regularity != 0)
                            {
                                slots.Add(new PRIRORA.NetworkTypes.MeterBridgeConfig.PathMeterSlotConfig
                                {
                                    Column = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].Column,
                                    ColumnSpan = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].ColumnSpan,
                                    Row = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].Row,
                                    RowSpan = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].RowSpan,
                                    SourceRegular = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].PathVm.Regular,
                                    SourceRegularity = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].PathVm.Regularity
                                });
                            }
                            break;
                        case PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.MeterSlotType.Fx:
                            // Fx slots are always added, carrying their grid position and spans
                            // together with the FX rack slot they show.
                            slots.Add(new PRIRORA.NetworkTypes.MeterBridgeConfig.FxSlotConfig
                            {
                                Column = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].Column,
                                ColumnSpan = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].ColumnSpan,
                                Row = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].Row,
                                RowSpan = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].RowSpan,
                                RackSlot = meterBridgeConfigBayViewModel.MeterSlotViewModels[j].FxVm.RackSlot
                            });
                            break;
                    }
                }
                // Each bay also records the regularity and regular of its focus slot's path,
                // alongside the collected slots and its one-based number.
                bayConfigs[i] = new PRIRORA.NetworkTypes.MeterBridgeConfig.BayConfig(slots.ToArray(), meterBridgeConfigBayViewModel.FocusSlotViewModel.PathVm.Regularity, meterBridgeConfigBayViewModel.FocusSlotViewModel.PathVm.Regular, bayNumber);
                if (!bayConfigs.Any())
                {
                    return null;
                }
            }
            return new PRIRORA.NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration(bayConfigs);
        }
    }
    /// <summary>
    /// Keeps one RackNode per effects rack, keyed by rack number, and routes rack-slot updates to
    /// the node of the rack that contains the slot.
    /// </summary>
    internal class FxRackNodeCollection
    {
        private const PRIRORA.NetworkTypes.AssignerRegularity RackRegularity = PRIRORA.NetworkTypes.AssignerRegularity.Effects;
        private readonly System.Collections.Generic.Dictionary<int, PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode> rackNodes;
        public FxRackNodeCollection()
        {
            rackNodes = new System.Collections.Generic.Dictionary<int, PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode>();
            // Every regular that AssignerRegularityHelper reports for Effects gets a node up
            // front, so the keys are fixed after construction.
            foreach (int item in PRIRORA.NetworkTypes.AssignerRegularityHelper.AllRegulars(PRIRORA.NetworkTypes.AssignerRegularity.Effects))
            {
                rackNodes[item] = new PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode(item);
            }
        }
        /// <summary>
        /// Looks up the rack by key with the indexer, after asserting that the rack number is a
        /// valid Effects regular.
        /// </summary>
        public void SetRackName(int rack, string name)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(PRIRORA.NetworkTypes.AssignerRegularityHelper.IsRegularValid(PRIRORA.NetworkTypes.AssignerRegularity.Effects, rack));
            this.rackNodes[rack].DisplayString = name;
        }
        /// <summary>
        /// Converts the rack slot to its rack number and forwards the name to that rack's node. A
        /// rack number with no node is silently ignored.
        /// </summary>
        public void UpdateSlotName(int rackSlot, string name)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(PRIRORA.NetworkTypes.AssignerRegularityHelper.IsRegularValid(PRIRORA.NetworkTypes.AssignerRegularity.EffectsRackSlot, rackSlot));
            int key = GetRackNumber(rackSlot);
            if (this.rackNodes.TryGetValue(key, out PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode value))
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(value != null);
                value.UpdateSlotName(rackSlot, name);
            }
        }
        /// <summary>
        /// Same routing as UpdateSlotName, but forwards the effects rack type instead of a name.
        /// </summary>
        public void UpdateSlotType(int rackSlot, PRIRORA.NetworkTypes.EffectsRackType rackType)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(PRIRORA.NetworkTypes.AssignerRegularityHelper.IsRegularValid(PRIRORA.NetworkTypes.AssignerRegularity.EffectsRackSlot, rackSlot));
            int key = GetRackNumber(rackSlot);
            if (this.rackNodes.TryGetValue(key, out PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode value))
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(value != null);
                value.UpdateSlotType(rackSlot, rackType);
            }
        }
        /// <summary>
        /// Returns the dictionary's Values view, which reflects the live contents of the collection
        /// rather than a snapshot.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode> GetRackNodes()
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(rackNodes != null);
            return rackNodes.Values;
        }
        /// <summary>
        /// EffectsRackMap splits a rack slot into a rack number and an element within the rack;
        /// only the rack number is needed here.
        /// </summary>
        private static int GetRackNumber(int rackSlot)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(PRIRORA.NetworkTypes.AssignerRegularityHelper.IsRegularValid(PRIRORA.NetworkTypes.AssignerRegularity.EffectsRackSlot, rackSlot));
            int rackNumber;
            int slotNumber;
            PRIRORA.NetworkTypes.EffectsRackMap.GetRackAndRackElement(rackSlot, out rackNumber, out slotNumber);
            return rackNumber;
        }
        /// <summary>
        /// Returns null when no node exists for the slot's rack; otherwise the rack node resolves
        /// the slot from the full rack-slot value.
        /// </summary>
        public PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.SlotNode GetSlotNode(int rackSlot)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(rackNodes != null);
            int key = GetRackNumber(rackSlot);
            if (rackNodes.TryGetValue(key, out PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX.RackNode rackNodeViewModel))
            {
                return rackNodeViewModel.GetSlotNodeBySlotNumber(rackSlot);
            }
            return null;
        }
    }
}
