using PRIRORA.CmdInterpreter.CmdProtocol;
using PRIRORA.Communications.ValdaRio;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.Wheels.Displays;
using PRIRORA.IOStructures.Interfaces;
using PRIRORA.Utils;
using PRIRORA.Utils.Displays;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Lookup contract for a tile's inputs, colour lights and displays, each addressed by a
    /// zero-based peripheral index.
    /// </summary>
    internal interface GroupStreamRegistryStream
    {
        #region Inputs

        /// <summary>
        /// Returns the first indexed TileInput for the given
        /// peripheral index; otherwise, unknown. This is zero-based.
        /// </summary>
        TileInput SplitAddin(int valuesDisposed);

        /// <summary>
        /// Looks up a tile input by zero-based peripheral index, like the other input lookups in
        /// this region.
        /// </summary>
        TileInput ToggleStub(int valuesDisposed);
        
        TileInput RegisterImage(int valuesDisposed);

        TileInput TestDevice(int valuesDisposed);

        TileInput CheckIcon(int valuesDisposed);

        #endregion

        #region Outputs

        /// <summary>
        /// Returns the colour light at the given zero-based peripheral index.
        /// </summary>
        RgbLed JoinLine(int valuesDisposed);

        #endregion

        #region Other

        /// <summary>
        /// Returns the first indexed display for the
        /// given peripheral index; otherwise, unknown.
        ///
        /// This is zero-based.
        /// </summary>
        ToolboxOptionsRegistryStream OrderReference(int valuesDisposed);

        #endregion
    }
}
