/*
 * Lists the four tally states: off, red, green and amber.
 */
namespace PRIRORA.TslUmd
{
    public enum TallyState
    {
        Off,
        Red,
        Green,
        Amber
    }
}
