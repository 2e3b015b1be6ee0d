namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// The member order sets the underlying values. Inserting a member shifts every value after it.
    /// </summary>
    public enum CharacterSet
    {
        Numeric,
        Alphanumeric,
        Common,
        NumericOnly,
        // Digits with signs and symbols (a real value with its units), and no restriction (190).
        Symbols,
        None,
        // The whole on-screen keyboard, its alphanumeric layout first (197 Behaviours' default).
        TouchKeyboard,
        Numbers = Numeric,
        // Latin letters and digits, and any character (196's property view models).
        // Numbered clear of the aliases above, so no member below takes an existing member's value.
        Latin = 100,
        Unicode,
    }
}
