namespace DraneNo.Metering
{
    /// <summary>
    /// Convenience class for validating a meter slot number.
    /// </summary>
    internal static class SlotNumberExtensions
    {
        public const int INVALID_SLOT = 0;
        public const int MAX_SLOT = 8191;

        public static int FirstValidSlot() => 1;

        /// <summary>
        /// Zero is invalid and 8191 is the highest valid slot; negative numbers also pass this test
        /// because only the upper bound is checked.
        /// </summary>
        public static bool IsValidSlot(this int index) => index != INVALID_SLOT && index <= MAX_SLOT;
    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
