using System.Diagnostics;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.TalbeVik.Platform.Cryptography;
using Xunit;

namespace TalbeVik.Platform.Tests
{
    /// <summary>The cryptography provider a program installs: text comes back only with the password and scope it was encrypted under.</summary>
    public class CryptographyTests
    {
        static readonly PcCryptography Crypto = new PcCryptography(new TraceSource("PcCryptographyTests"));

        [Theory]
        [InlineData(ProtectionScope.Universal)]
        [InlineData(ProtectionScope.PerProductPerUserPerMachine)]
        public void TextComesBackWithTheSamePasswordAndScope(ProtectionScope scope)
        {
            const string plain = "Mic 12, \"Studio A\"";
            var encrypted = Crypto.Encrypt(plain, "desk", scope);

            Assert.NotEqual("", encrypted);
            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, Crypto.Decrypt(encrypted, "desk", scope));
            Assert.NotEqual(plain, Crypto.Decrypt(encrypted, "other", scope));
        }

        [Fact]
        public void TextThatIsNoCiphertextDecryptsToEmpty()
        {
            Assert.Equal("", Crypto.Decrypt("", "desk", ProtectionScope.Universal));
            Assert.Equal("", Crypto.Decrypt("not base 64!", "desk", ProtectionScope.PerProductPerUserPerMachine));
        }
    }
}
