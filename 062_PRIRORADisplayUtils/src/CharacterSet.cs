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
        NumericOnly
    }
}
