/*
 * Supplies fixed facts about each SubHostID: lists of IDs, a default display title, which signal
 * layers it carries and which IDs carry virtual tie lines. All the data lives in static tables. A
 * static constructor checks at load time that every value of the SubHostID enum has a title, so
 * GetDefaultTitle can index the map directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using Options;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO
{
    public static class SubHostIdExtensions
    {
        /// <summary>
        /// Includes the dry variants and MADI, which the list below leaves out. It lacks the bus,
        /// monitor, external and virtual GPIO IDs that the list below has. Console is in neither
        /// list.
        /// </summary>
        private static readonly SubHostID[] AllIds = new[]
        {
            SubHostID.Analogue,
            SubHostID.Aes,
            SubHostID.Gpi,
            SubHostID.Channel,
            SubHostID.DryChannel,
            SubHostID.Aux,
            SubHostID.DryAux,
            SubHostID.Stem,
            SubHostID.DryStem,
            SubHostID.Master,
            SubHostID.DryMaster,
            SubHostID.Vca,
            SubHostID.EffectsRack,
            SubHostID.Talkback,
            SubHostID.SoloChannel,
            SubHostID.MatrixChannel,
            SubHostID.Matrix,
            SubHostID.Madi,
            SubHostID.Blacklight,
            SubHostID.EffectsLoop,
            SubHostID.Scene,
            SubHostID.Midi,
            SubHostID.Dante,
            SubHostID.GpioLogicBlock,
            SubHostID.SignalSwitcher,
            SubHostID.Event,
            SubHostID.IpMidi
        };

        /// <summary>
        /// Returned by AllInCurrentProduct.
        /// </summary>
        private static readonly SubHostID[] AllIdIncludingLegacies = new[]
        {
            SubHostID.Analogue,
            SubHostID.Aes,
            SubHostID.Gpi,
            SubHostID.Channel,
            SubHostID.Aux,
            SubHostID.Stem,
            SubHostID.Master,
            SubHostID.Vca,
            SubHostID.EffectsRack,
            SubHostID.Talkback,
            SubHostID.SoloChannel,
            SubHostID.MatrixChannel,
            SubHostID.Matrix,
            SubHostID.Blacklight,
            SubHostID.EffectsLoop,
            SubHostID.Scene,
            SubHostID.Midi,
            SubHostID.Dante,
            SubHostID.GpioLogicBlock,
            SubHostID.TrackBus,
            SubHostID.MixMinus,
            SubHostID.AflBus,
            SubHostID.PflBus,
            SubHostID.ToneBus,
            SubHostID.IdentBus,
            SubHostID.StudioMonitor,
            SubHostID.MonitorSection,
            SubHostID.Event,
            SubHostID.IpMidi,
            SubHostID.ExternalGpi,
            SubHostID.ExternalMidi,
            SubHostID.SignalSwitcher,
            SubHostID.VirtualGpio
        };

        /// <summary>
        /// Built once when the type initialises. The Gpi and Blacklight titles therefore reflect
        /// Options.IsBroadcastFamily at that moment and do not change later.
        /// </summary>
        private static readonly Dictionary<SubHostID, string> SubHostNameMap = new Dictionary<SubHostID, string>
        {
            { SubHostID.Analogue, "Analogue" },
            { SubHostID.Aes, "AES" },
            { SubHostID.Gpi, Options.Options.IsBroadcastFamily ? "Internal GPIO" : "GPIO" },
            { SubHostID.Channel, "Channel" },
            { SubHostID.DryChannel, "Dry Channel" },
            { SubHostID.Aux, "Aux" },
            { SubHostID.DryAux, "Dry Aux" },
            { SubHostID.Stem, "Stem" },
            { SubHostID.DryStem, "Dry Stem" },
            { SubHostID.Master, "Master" },
            { SubHostID.DryMaster, "Dry Master" },
            { SubHostID.Vca, "VCA" },
            { SubHostID.EffectsRack, "Effects Rack" },
            { SubHostID.Talkback, "Talkback" },
            { SubHostID.SoloChannel, "Solo Channel" },
            { SubHostID.MatrixChannel, "Matrix Channel" },
            { SubHostID.Matrix, "Matrix" },
            { SubHostID.Madi, "MADI" },
            { SubHostID.Blacklight, Options.Options.IsBroadcastFamily ? "Virtual Tie Lines" : "Bridge Virtual Tie Lines" },
            { SubHostID.EffectsLoop, "FX Loop" },
            { SubHostID.Scene, "Scene" },
            { SubHostID.Midi, "MIDI" },
            { SubHostID.Dante, "Local Virtual Tie Lines" },
            { SubHostID.GpioLogicBlock, "GPIO Logic" },
            { SubHostID.TrackBus, "Track Bus" },
            { SubHostID.MixMinus, "Mix Minus" },
            { SubHostID.AflBus, "AFL Bus" },
            { SubHostID.PflBus, "PFL Bus" },
            { SubHostID.ToneBus, "Tone Bus" },
            { SubHostID.IdentBus, "Ident Bus" },
            { SubHostID.StudioMonitor, "Studio Monitor" },
            { SubHostID.MonitorSection, "Monitor Section" },
            { SubHostID.Event, "Event Manager" },
            { SubHostID.IpMidi, "ipMIDI" },
            { SubHostID.ExternalGpi, "External GPIO" },
            { SubHostID.ExternalMidi, "External MIDI" },
            { SubHostID.SignalSwitcher, "Signal Switcher" },
            { SubHostID.VirtualGpio, "Virtual GPIO" },
            { SubHostID.Console, "Console" }
        };

        /// <summary>
        /// IDs that GetLayers reports as carrying only the Analogue layer.
        /// </summary>
        private static readonly SubHostID[] LayerlessIds = new[]
        {
            SubHostID.Scene,
            SubHostID.GpioLogicBlock
        };

        /// <summary>
        /// Initialised from the two properties below, giving {Blacklight, Dante}. Those properties
        /// return constants, so the order in which fields are initialised does not matter.
        /// </summary>
        private static readonly SubHostID[] VirtualRouteSubHosts = new[]
        {
            HcVirtualTieLinesSubHostID, 
            LdeVirtualTieLinesSubHostID
        };

        static SubHostIdExtensions()
        {
            // Field initialisers run before this body, so the name map is already filled when
            // every enum value is checked against its keys.
            PriroraAssert.Assert(PriroraAssert.ForAll((SubHostID[]) Enum.GetValues(typeof(SubHostID)), id => SubHostNameMap.Keys.Contains(id)));
        }

        public static IEnumerable<SubHostID> AllInCurrentProduct
        {
            // Hands out the shared array, typed as IEnumerable.
            get { return AllIdIncludingLegacies; }
        }

        public static SubHostID LdeVirtualTieLinesSubHostID
        {
            // Returns Dante, whose default title is "Local Virtual Tie Lines".
            get { return SubHostID.Dante; }
        }

        public static SubHostID HcVirtualTieLinesSubHostID
        {
            // Returns Blacklight, titled "Virtual Tie Lines" or "Bridge Virtual Tie Lines"
            // depending on the product family.
            get { return SubHostID.Blacklight; }
        }

        public static SubHostID[] AllVirtualTieLinesSubHosts
        {
            // Returns the shared array itself, so if a caller writes to an element, every later
            // caller sees the change.
            get { return VirtualRouteSubHosts; }
        }

        public static string GetDefaultTitle(this SubHostID subHostId)
        {
            // Dictionary indexing throws KeyNotFoundException for an ID with no entry. The static
            // constructor's assertion is the check that every enum value has one.
            return SubHostNameMap[subHostId];
        }

        public static Layers GetLayers(this SubHostID subHostId)
        {
            // Scene and GpioLogicBlock report Analogue only; every other ID reports both Aes and
            // Analogue.
            return LayerlessIds.Contains(subHostId) ? Layers.Analogue : Layers.Aes | Layers.Analogue;
        }
    }
}
