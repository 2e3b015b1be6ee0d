using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// Holds one process-wide provider that is set once at startup and read everywhere else.
    /// </summary>
    public static class Cryptography
    {
        private static IProvidesCryptography provider;

        public static IProvidesCryptography CryptographyProvider
        {
            get
            {
                // Reading before SetCryptographyProvider has run trips this assertion.
                PriroraAssert.Assert(provider != null,
                                 "You must set a cryptography provider if you want to use cryptography.");
                return provider;
            }
            private set => provider = value;
        }


        public static void SetCryptographyProvider(IProvidesCryptography cryptographyProvider)
        {
            // A second call asserts; the provider cannot be replaced once set.
            PriroraAssert.Assert(provider == null, "A cryptography provider is already set.");

            provider = cryptographyProvider;
        }
    }
}
