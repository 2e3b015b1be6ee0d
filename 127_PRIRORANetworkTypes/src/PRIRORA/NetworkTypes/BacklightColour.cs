namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum BacklightColour
    {
        // Members are added by the parts that name them.
        // The surface backlight of the tiles (162), the second row of their backlight colour table.
        White = 1,

        // Any colour: the front panel's tile backlight function (088).
        Any = 100,
    }
}
