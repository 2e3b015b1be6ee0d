using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Helpers over AssignerRegularity; members are added by the parts that call them.</summary>
    public static class AssignerRegularityHelper
    {
        /// <summary>The smallest regular of a regularity (088's front panel functions are made at regular 0).</summary>
        public const int MinimumRegular = 0;

        /// <summary>The smallest index of a regular (088's front panel functions are made at index 0).</summary>
        public const int MinimumIndex = 0;

        /// <summary>First and last regular of each regularity that has regulars.</summary>
        private static readonly Dictionary<AssignerRegularity, KeyValuePair<int, int>> ranges = new Dictionary<AssignerRegularity, KeyValuePair<int, int>>
        {
            // The channel bays of the control surface layouts, and the one whole-console regular.
            { AssignerRegularity.Channel, new KeyValuePair<int, int>(0, 5) },
            { AssignerRegularity.Total, new KeyValuePair<int, int>(0, 0) },
            // The IP MIDI ports, 1 to 20.
            { AssignerRegularity.Midi, new KeyValuePair<int, int>(1, 20) },
            // The DAW control ports, 1 to 8 (059 CallbackDawActionHandler).
            { AssignerRegularity.BccTransportSocket, new KeyValuePair<int, int>(1, 8) },
            // The channels of the DAW control ports (060 DawPortChanMapping), 8 on each of the 8 ports.
            { AssignerRegularity.JogDawControlMidiPorts, new KeyValuePair<int, int>(0, 63) },
            // The project's client slots, from 1: the one local slot and the remote slots.
            { AssignerRegularity.LocalClient, new KeyValuePair<int, int>(1, 1) },
            { AssignerRegularity.RemoteClient, new KeyValuePair<int, int>(1, 2) },
            // The graphics assigner's (092) layers of a tile and banks of a layer, 1 to 5 each (the layer
            // manager menu, 196, pages 5 layers by 5 banks), under each name it uses for them.
            { AssignerRegularity.Bank, new KeyValuePair<int, int>(1, 5) },
            { AssignerRegularity.Layer, new KeyValuePair<int, int>(1, 5) },
            { AssignerRegularity.RegularInBank, new KeyValuePair<int, int>(1, 5) },
            { AssignerRegularity.BankIndex, new KeyValuePair<int, int>(1, 5) },
            { AssignerRegularity.BankDisplay, new KeyValuePair<int, int>(1, 5) },
            // The KVM controls (110 KvmControlManager, 109's KVM command function), one per connection
            // index: in the server network mode the node's own (the one local slot), in the client
            // mode the remote client slots.
            { AssignerRegularity.KVM_Card_Command_Control_From_Server, new KeyValuePair<int, int>(1, 1) },
            { AssignerRegularity.KVM_Card_Command_Control_From_A_Client, new KeyValuePair<int, int>(1, 2) },
            // The banks of sixteen quick control label strips (134): bank 1 from strip 1, bank 2 from strip 17,
            // bank 3 from strip 33.
            { AssignerRegularity.ByColumn, new KeyValuePair<int, int>(1, 3) },
            // The MADI port ranges of the bulk I/O (029 BulkIODevicesHost), 1 to 4.
            { AssignerRegularity.BulkIO, new KeyValuePair<int, int>(1, 4) },
            // The Blacklight ports of a DSP core, 1 to 6 (016's port drivers; 017's port controllers): the audio engine's 48
            // remote MADI connectors (013), eight to a port as 017's MADI-on-Blacklight ranges hold them.
            { AssignerRegularity.BlacklightPort, new KeyValuePair<int, int>(1, 6) },
            // The bank regulars of the broadcast channel tile (193), 0 to 4: its bank displays are 17 + regular of its
            // 22 displays, its bank call and flag LEDs count down from 149 and 143.
            { AssignerRegularity.Broadcast, new KeyValuePair<int, int>(0, 4) },
            // The Dante devices, from 1: a device's functions have the regular of its host index + 1 (101's DeviceController,
            // 179's health info). No file gives a device count, so 512 is this project's bound: 188 counts the Dante devices
            // as a path, and the main screen's builders (026) build groups for each regular of each path, so the range must
            // stay a few hundred (the host indices' 65,535 built strips without end); a device past it still works (179 only
            // asserts).
            { AssignerRegularity.DanteDevices, new KeyValuePair<int, int>(1, 512) },
            // The four matrices, A to D, from 1 (196 BackingDataMatricesViewModel sizes each one).
            { AssignerRegularity.InputsOutputs, new KeyValuePair<int, int>(1, 4) },
            // The sync source ports of the clock setup (196 ClockSetupViewModel counts them as its Blacklight
            // ports, and sizes its per-port sync source controls by them), one per Blacklight port, 1 to 4.
            { AssignerRegularity.DanteChannel, new KeyValuePair<int, int>(1, 4) },
            // The DAWs that the DAW control drives, one per DAW control port, 1 to 8 (034's DAW pop-out panels, one per
            // DAW; 196's DAW function menus).
            { AssignerRegularity.Daw, new KeyValuePair<int, int>(1, 8) },
            // The effects racks (065's rack controls and functions) and their slots, and the effect slots whose
            // parameter groups the effects parameter groups (065) build: a broadcast console has 8 racks of 12 slots
            // (196's FX slot menus, EffectsRackMap.SlotsPerRack), the slots numbered on across the racks from 1.
            { AssignerRegularity.FxRackType, new KeyValuePair<int, int>(1, 8) },
            { AssignerRegularity.FxSlotNumber, new KeyValuePair<int, int>(1, 96) },
            { AssignerRegularity.EffectSlot, new KeyValuePair<int, int>(1, 96) },
            // The auto mix groups of the options page (151), 1 to 4: one setup row each, coloured by the setup row colours
            // 1 to 4.
            { AssignerRegularity.AutomixGroup, new KeyValuePair<int, int>(1, 4) },
            // The production automation page's (151) channel (Control) and master (DeviceController) path slots, 1 to 16
            // each.
            { AssignerRegularity.Control, new KeyValuePair<int, int>(1, 16) },
            { AssignerRegularity.DeviceController, new KeyValuePair<int, int>(1, 16) },
            // The instances of a function that stands several times, 1 to 8: the meter bridge screens that the setup menu's
            // screen remap (151's ScreenIndecesViewModel) gives one entry each.
            { AssignerRegularity.MultipleInstance, new KeyValuePair<int, int>(1, 8) },
            // The console's input channels by number, as the patch routing file (133) numbers its rows: a channel slot's
            // number (196 numbers paths from 1), up to the 800 path faders of the broadcast DSP (013 FixedRoutes).
            { AssignerRegularity.Input, new KeyValuePair<int, int>(1, 800) },
            // The path rows of the layer manager's source and destination lists, 1 to 16 (196's LayersStructureViewModel
            // numbers them so; 026's LayerManagerGroups builds a control group for each, which the front panel, 025, assigns).
            { AssignerRegularity.Fader, new KeyValuePair<int, int>(1, 16) },
            // The strips of one channel view screen, 1 to 16 (033's strip view models number them so; 026's strip groups
            // build each screen strip's controls under its number, which the front panel's strip banks, 025, assign).
            { AssignerRegularity.SurfaceStrip, new KeyValuePair<int, int>(1, 16) },
        };

        /// <summary>Short label of a regularity for display texts, such as "Aux 012".</summary>
        public static string Label(AssignerRegularity regularity)
        {
            return regularity.ToString();
        }

        /// <summary>Lowest valid regular; a regularity without regulars gives 0.</summary>
        public static int Min(AssignerRegularity regularity)
        {
            return ranges.TryGetValue(regularity, out var range) ? range.Key : 0;
        }

        /// <summary>Highest valid regular; a regularity without regulars gives Min - 1.</summary>
        public static int Max(AssignerRegularity regularity)
        {
            return ranges.TryGetValue(regularity, out var range) ? range.Value : -1;
        }

        /// <summary>The regular at a zero-based position of a regularity's range.</summary>
        public static int ToRegular(AssignerRegularity regularity, int position)
        {
            return Min(regularity) + position;
        }

        public static bool IsRegularValid(AssignerRegularity regularity, int regular)
        {
            return regular >= Min(regularity) && regular <= Max(regularity);
        }

        /// <summary>Every valid regular, Min to Max.</summary>
        public static IEnumerable<int> AllRegulars(AssignerRegularity regularity)
        {
            for (int regular = Min(regularity); regular <= Max(regularity); regular++)
                yield return regular;
        }

        /// <summary>Each slave regularity and the master regularity it follows.</summary>
        private static readonly Dictionary<AssignerRegularity, AssignerRegularity> masters = new Dictionary<AssignerRegularity, AssignerRegularity>
        {
            { AssignerRegularity.BasicPortGroupSlave, AssignerRegularity.BasicPortGroup },
            { AssignerRegularity.MixMinusPortGroupSlave, AssignerRegularity.MixMinusPortGroup },
            { AssignerRegularity.SimpleBasicPortGroupSlave, AssignerRegularity.SimpleBasicPortGroup },
            { AssignerRegularity.SimpleMixMinusPortGroupSlave, AssignerRegularity.SimpleMixMinusPortGroup },
        };

        public static bool IsSlaveRegularity(this AssignerRegularity regularity)
        {
            return masters.ContainsKey(regularity);
        }

        /// <summary>The master of a slave regularity; Empty for any other (092's RegularFormatDisplayFunction reads Empty as no master).</summary>
        public static AssignerRegularity GetMasterRegularity(this AssignerRegularity regularity)
        {
            return masters.TryGetValue(regularity, out var master) ? master : AssignerRegularity.Empty;
        }

        public static bool AnyValidRegulars(AssignerRegularity regularity)
        {
            return Max(regularity) >= Min(regularity);
        }

        /// <summary>The slave regularity that follows a master regularity; NotSet for a regularity without one.</summary>
        public static AssignerRegularity GetSlaveRegularity(this AssignerRegularity regularity)
        {
            foreach (var pair in masters)
                if (pair.Value == regularity)
                    return pair.Key;
            return AssignerRegularity.NotSet;
        }

        /// <summary>The dry path kinds; callers leave them out where the console has no dry paths.</summary>
        private static readonly HashSet<AssignerRegularity> dryRegularities = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.DryInputChannel, AssignerRegularity.DryAux, AssignerRegularity.DryStem, AssignerRegularity.DryMaster,
            AssignerRegularity.DryMixMaster, AssignerRegularity.OcpDryInputChannel, AssignerRegularity.OcpDryAux,
            AssignerRegularity.OcpDryStem, AssignerRegularity.OcpDryMaster,
        };

        public static bool IsDry(this AssignerRegularity regularity)
        {
            return dryRegularities.Contains(regularity);
        }

        /// <summary>The zero-based position of a regular in its regularity's range; the inverse of ToRegular.</summary>
        public static int ToIndex(AssignerRegularity regularity, int regular)
        {
            return regular - Min(regularity);
        }

        /// <summary>How many valid regulars a regularity has; 0 for one without regulars.</summary>
        public static int NumRegulars(AssignerRegularity regularity)
        {
            return Max(regularity) - Min(regularity) + 1;
        }

        /// <summary>Long label of a regularity: its name with a space before each inner capital, such as "Input Channel".</summary>
        public static string LongLabel(AssignerRegularity regularity)
        {
            var name = regularity.ToString();
            var label = new System.Text.StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
                    label.Append(' ');
                label.Append(name[i]);
            }
            return label.ToString();
        }

        /// <summary>True for a regularity that other (slave) regularities follow.</summary>
        public static bool IsMasterRegularity(AssignerRegularity regularity)
        {
            return masters.ContainsValue(regularity);
        }

        /// <summary>Each wet path kind and its dry form.</summary>
        private static readonly Dictionary<AssignerRegularity, AssignerRegularity> dryForms = new Dictionary<AssignerRegularity, AssignerRegularity>
        {
            { AssignerRegularity.InputChannel, AssignerRegularity.DryInputChannel },
            { AssignerRegularity.Aux, AssignerRegularity.DryAux },
            { AssignerRegularity.Stem, AssignerRegularity.DryStem },
            { AssignerRegularity.Master, AssignerRegularity.DryMaster },
            { AssignerRegularity.OcpInputChannel, AssignerRegularity.OcpDryInputChannel },
            { AssignerRegularity.OcpAux, AssignerRegularity.OcpDryAux },
            { AssignerRegularity.OcpStem, AssignerRegularity.OcpDryStem },
            { AssignerRegularity.OcpMaster, AssignerRegularity.OcpDryMaster },
        };

        /// <summary>The dry form of a wet path kind; any other regularity is returned as it is.</summary>
        public static AssignerRegularity ToDry(AssignerRegularity regularity)
        {
            return dryForms.TryGetValue(regularity, out var dry) ? dry : regularity;
        }

        /// <summary>The wet form of a dry path kind; any other regularity is returned as it is.</summary>
        public static AssignerRegularity FromDry(AssignerRegularity regularity)
        {
            foreach (var pair in dryForms)
                if (pair.Value == regularity)
                    return pair.Key;
            return regularity;
        }
    }
}
