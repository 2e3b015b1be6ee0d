namespace PRIRORA.TalbeVik.Cryptography
{
    /// <summary>
    /// With no arguments, both methods use a null password and the Universal scope. Decrypt needs
    /// the password and scope that Encrypt was given.
    /// </summary>
    public interface IProvidesCryptography
    {
        /// <summary>
        /// Encrypts a string using a custom password and the given protection scope.
        /// </summary>
        /// <param name="input">The string to encrypt.</param>
        /// <param name="password">The password to use during encryption.</param>
        /// <param name="protectionScope">The protection scope to use.</param>
        string Encrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);


        /// <summary>
        /// Decrypts a string using a custom password and the given protection scope.
        /// </summary>
        /// <param name="input">The string to decrypt.</param>
        /// <param name="password">The password to use during decryption.</param>
        /// <param name="protectionScope">The protection scope to use.</param>
        string Decrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal);
    }
}
