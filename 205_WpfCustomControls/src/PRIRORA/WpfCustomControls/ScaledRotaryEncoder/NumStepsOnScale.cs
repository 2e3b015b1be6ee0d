namespace PRIRORA.WpfCustomControls.ScaledRotaryEncoder
{
    /// <summary>
    /// How many steps a scaled rotary encoder's scale shows.
    /// </summary>
    public enum NumStepsOnScale
    {
        Two,
    }
}
