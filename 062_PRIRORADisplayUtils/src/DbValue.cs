namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Helper class to contain a value in db, suitable for binding to
    /// several Display UI controls.
    /// </summary>
    public class DbValue
    {
        /// <summary>
        /// A parameterless constructor, so an instance can be created before Value is bound. Value
        /// then starts at 0.
        /// </summary>
        public DbValue()
        {
        }

        public DbValue(double value)
        {
            this.Value = value;
        }

        public double Value { get; set; }
    }
}
