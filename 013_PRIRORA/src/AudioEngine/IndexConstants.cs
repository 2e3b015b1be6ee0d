/*
 * Defines named integer constants for the values 0 through 51 in the AudioEngine namespace,
 * holding no state and no behaviour.
 */
namespace AudioEngine
{
    /// <summary>
    /// Declared internal and not static, yet every member is const, so callers read them as
    /// IndexConstants.IndexN without an instance, and only from inside this assembly.
    /// </summary>
    internal class IndexConstants
    {
        /// <summary>
        /// Each constant's value equals the number in its name, for example Index7 is 7 and Index23
        /// is 23, and the run has no gaps or repeats.
        /// </summary>
        public const int Index0 = 0;
        public const int Index1 = 1;
        public const int Index2 = 2;
        public const int Index3 = 3;
        public const int Index4 = 4;
        public const int Index5 = 5;
        public const int Index6 = 6;
        public const int Index7 = 7;
        public const int Index8 = 8;
        public const int Index9 = 9;
        public const int Index10 = 10;
        public const int Index11 = 11;
        public const int Index12 = 12;
        public const int Index13 = 13;
        public const int Index14 = 14;
        public const int Index15 = 15;
        public const int Index16 = 16;
        public const int Index17 = 17;
        public const int Index18 = 18;
        public const int Index19 = 19;
        public const int Index20 = 20;
        public const int Index21 = 21;
        public const int Index22 = 22;
        public const int Index23 = 23;
        public const int Index24 = 24;
        public const int Index25 = 25;
        public const int Index26 = 26;
        public const int Index27 = 27;
        public const int Index28 = 28;
        public const int Index29 = 29;
        public const int Index30 = 30;
        public const int Index31 = 31;
        public const int Index32 = 32;
        public const int Index33 = 33;
        public const int Index34 = 34;
        public const int Index35 = 35;
        public const int Index36 = 36;
        public const int Index37 = 37;
        public const int Index38 = 38;
        public const int Index39 = 39;
        public const int Index40 = 40;
        public const int Index41 = 41;
        public const int Index42 = 42;
        public const int Index43 = 43;
        public const int Index44 = 44;
        public const int Index45 = 45;
        public const int Index46 = 46;
        public const int Index47 = 47;
        public const int Index48 = 48;
        public const int Index49 = 49;
        public const int Index50 = 50;
        /// <summary>
        /// Index51 is the highest member, giving 52 values in all, so no member covers 52 or above.
        /// </summary>
        public const int Index51 = 51;
    }
}
