/*
 * Byte constants that identify text file data sent to the KVM card assigner control; each value
 * equals the number in its name, and the numbering skips 7–9, 21–26 and 32–68.
 */
namespace KvmCard
{
    /// <summary>
    /// Identifiers to send text file data to KVM card assigner control
    /// </summary>
    internal class KvmCardTextFileIds
    {
        /// <summary>
        /// As const fields, these values are copied into every call site at compile time, so any
        /// change needs the code that uses them rebuilt.
        /// </summary>
        public const byte Id1 = 1;
        public const byte Id2 = 2;
        public const byte Id3 = 3;
        public const byte Id4 = 4;
        public const byte Id5 = 5;
        public const byte Id6 = 6;
        public const byte Id10 = 10;
        public const byte Id11 = 11;
        public const byte Id12 = 12;
        public const byte Id13 = 13;
        public const byte Id14 = 14;
        public const byte Id15 = 15;
        public const byte Id16 = 16;
        public const byte Id17 = 17;
        public const byte Id18 = 18;
        public const byte Id19 = 19;
        public const byte Id20 = 20;
        public const byte Id27 = 27;
        public const byte Id28 = 28;
        public const byte Id29 = 29;
        public const byte Id30 = 30;
        public const byte Id31 = 31;
        public const byte Id69 = 69;
        public const byte Id70 = 70;
    }
}
