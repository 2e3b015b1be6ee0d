namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// What a <see cref="PriroraButton"/> does on a click besides raising Click and running its command.
    /// </summary>
    public enum AutoClickMode
    {
        /// <summary>Nothing more.</summary>
        None,
        /// <summary>Opens the button's context menu, if it has one.</summary>
        Auto,
        /// <summary>Flips the button's Checked state.</summary>
        Alternate,
    }
}
