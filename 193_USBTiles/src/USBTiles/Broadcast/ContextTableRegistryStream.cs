using PRIRORA.CmdInterpreter.CmdProtocol;
using PRIRORA.Communications.ValdaRio;
using PRIRORA.Communications.TempestSerialProtocol;
using PRIRORA.DeviceManagement.Devices;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.Options;
using PRIRORA.Options.Interfaces;
using PRIRORA.Options.ScreenConfigurations;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Displays;
using System.IO.Ports;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Contract for a tile's address layout and developer hooks; each offset is a fixed base from
    /// which that kind of control is addressed.
    /// </summary>
    internal interface ContextTableRegistryStream
    {
        /// <summary>
        /// Pressed when the associated control is pressed.
        /// </summary>
        int SwitchOffset { get; }

        /// <summary>
        /// Turns on lighted controls (like buttons) when lit.
        /// </summary>
        int LedOffset { get; }

        /// <summary>
        /// Used to handle rotary type knobs that have the ability
        /// to handle changes made in either direction.
        /// </summary>
        int EncoderOffset { get; }

        /// <summary>
        /// Base address for the tile's small displays, alongside the switch, light and knob
        /// offsets.
        /// </summary>
        int OledOffset { get; }



        #region Debug

        /// <summary>
        /// This is meant for pair with USBTiles applications,
        /// for a quick view of memory.
        /// </summary>
        void ResolveDevice(VectorScopeRegistryStream valuesDisposed);

        #endregion

        /// <summary>
        /// This is meant for use with USBTiles applications,
        /// for experimentation.
        /// </summary>
        void RegisterAddin();

        /// <summary>
        /// Views the memory of the system;
        /// this is only useful for implementors.
        /// </summary>
        bool ViewMemory(int valuesDisposed);
    }
}
