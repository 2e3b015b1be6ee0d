// Written from the callers in 088 (TileSetupFunctions.MakeFunctions, TileConfiguration.Initialize):
// the tile setup switches and options that the front panel registers once by name.
using System;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Functions
{
    /// <summary>
    /// Screen follow select: on this console one switch both makes the screen follow the select
    /// and selects the assignment. Stored in the showfile, starts off.
    /// </summary>
    public class ScreenFollowSelectStateFunction : BoolGenericFunction
    {
        public ScreenFollowSelectStateFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(BoolValueEventArgs.False)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index,
                    new[] { "ScrF", "Screen Follow Select" }, this),
                new ShowfileStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    /// <summary>
    /// What the channel tile LCDs show of the path (title ...). Stored in the showfile.
    /// </summary>
    public class ChanTileBitmapDisplayShowFunction : EnumGenericFunction<PathLabelLcd>
    {
        public ChanTileBitmapDisplayShowFunction(string name, AssignerRegularity regularity, int regular, int index,
            EnumValueEventArgs<PathLabelLcd> initValue)
            : base(initValue)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<PathLabelLcd>(name, regularity, regular, index,
                    new[] { "LcdS", "Tile LCD Show" }, this),
                new ShowfileStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    /// <summary>
    /// Whether the tiles are being calibrated (configured). A state of the running console, so it
    /// is not stored; starts off.
    /// </summary>
    public class TileConfigurationStateGenericFunction : BoolGenericFunction
    {
        public TileConfigurationStateGenericFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(BoolValueEventArgs.False)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index,
                    new[] { "Cal", "Tile Calibration" }, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    /// <summary>
    /// Disables the PFL switches of the tiles. Stored in the showfile, starts off (PFL enabled).
    /// </summary>
    public class DisableTilePflFunction : BoolGenericFunction
    {
        public DisableTilePflFunction(string name, AssignerRegularity regularity, int regular, int index)
            : base(BoolValueEventArgs.False)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index,
                    new[] { "NoPfl", "Disable Tile PFL" }, this),
                new ShowfileStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
        }
    }

    /// <summary>
    /// The tiles' backlight colour, kept in the console's storage. With a command level, a
    /// "BACKlight" command there shows the colour in use.
    /// </summary>
    public class BacklightColourFunction : EnumGenericFunction<BacklightColour>
    {
        public BacklightColourFunction(string name, AssignerRegularity regularity, int regular, int index,
            EnumValueEventArgs<BacklightColour> initValue, CmdLevel cmdLevel, string[] legends)
            : base(initValue)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<BacklightColour>(name, regularity, regular, index,
                    legends ?? new[] { "Blt", "Backlight Colour" }, this),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));

            cmdLevel?.AddCmd(new Cmd("BACKlight", "Shows the tile backlight colour",
                () => Console.WriteLine("Backlight colour: {0}", CurrentEnumValue.EnumValue)));
        }

        protected override void UpdateHardware()
        {
        }
    }
}
