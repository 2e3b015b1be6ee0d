using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;
using Options;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Application specific encryption/decryption class
    /// Used to save/retrieve encrypted settings from Windows registry
    /// Encryption uses windows machine-specific encryption/decryption
    /// functionality in .NET class ProtectedData
    /// </summary>
    internal static class ConfigTreePaneEditor
    {
        private static readonly byte[] salt;

        /// <summary>
        /// Application specific encryption initializer
        /// Salt is "unique" to the application
        /// </summary>
        static ConfigTreePaneEditor()
        {
            if (Options.Options.IsBroadcastFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsLiveFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsDanteControllerFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsNetworkIoUpdaterFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsExercisesFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsGroupSnoopFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsDanteDotNetTestFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsDanteUpdateTestFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                salt = new byte[32] /* placeholder */;
            }
            else
            {
                // When no family matches, salt stays null and the entropy derivation cannot work.
                PriroraAssert.Fail("Unknown product family");
            }
        }

        /// <summary>
        /// Encrypt string with Windows data protection for the given scope.
        /// The data is padded to a 16 byte boundary before encryption.
        /// </summary>
        public static string SplitFunction(string plainText, string password, ProtectionScope scope)
        {
            return Convert.ToBase64String(
                ProtectedData.Protect(
                    AddPadding(Encoding.Unicode.GetBytes(plainText), 16),
                    DeriveEntropy(password),
                    ToDataProtectionScope(scope))
                );
        }

        /// <summary>
        /// Decrypt string encrypted by SplitFunction.
        /// The same password and scope used to encrypt it must be supplied.
        /// </summary>
        public static string ConnectDevice(string encryptedText, string password, ProtectionScope scope)
        {
            var result = ProtectedData.Unprotect(
                Convert.FromBase64String(encryptedText),
                DeriveEntropy(password),
                ToDataProtectionScope(scope)
                );

            // Unprotect returns the padded bytes, so the trailing length byte has to be stripped
            // before decoding the UTF-16 text.
            byte[] byData = RemovePadding(result);

            return Encoding.Unicode.GetString(byData);
        }

        private static DataProtectionScope ToDataProtectionScope(ProtectionScope scope)
        {
            switch (scope)
            {
                case ProtectionScope.Universal:
                    // Universal scope has no DPAPI equivalent, so it is rejected instead of
                    // silently mapped.
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");

                case ProtectionScope.SystemWide:
                    return DataProtectionScope.LocalMachine;

                case ProtectionScope.User:
                // Unknown scope values fall back to per-user protection.
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        private static byte[] DeriveEntropy(string password)
        {
            // The entropy passed to DPAPI is derived from the password and the family salt, so
            // text only decrypts with the same password, in the same product family, in the same
            // scope. A null password is replaced by a fixed string, so null and that string give
            // the same entropy.
            using (var result = new Rfc2898DeriveBytes(password ?? "not provided", salt, 1000, HashAlgorithmName.SHA256))
            {
                // Entropy is as long as the salt, 32 bytes.
                return result.GetBytes(salt.Length);
            }
        }

        /// <summary>
        /// pads the data with zero bytes up to a multiple of the block size; the last byte holds the padding length
        /// </summary>
        private static byte[] AddPadding(byte[] data, int blockSize)
        {
            var length = data.Length;
            // Padding is always between 1 and blockSize, so a full extra block is added when the
            // length is already a multiple. Example: 20 bytes with block 16 gives padding 12,
            // total 32, with 12 in the last byte.
            int padding = blockSize - length % blockSize;

            // The length has to fit in the single trailing byte.
            if (padding > byte.MaxValue)
            {
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", padding));
            }

            var count = length + padding;
            var result = new byte[count];
            Buffer.BlockCopy(data, 0, result, 0, length);

            for (var index = length; index < count - 1; ++index)
            {
                result[index] = 0;
            }

            result[count - 1] = (byte) padding;
            return result;
        }

        private static byte[] RemovePadding(byte[] data)
        {
            var length = data.Length;
            // An empty buffer throws IndexOutOfRangeException here, before the length check runs.
            var padding = data[length - 1];

            // Zero or a value longer than the data cannot have been written by AddPadding, so the
            // input is rejected; the zero filler bytes themselves are not checked.
            if (padding == 0 || padding > length)
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", padding));
            }

            var count = length - padding;
            var result = new byte[count];
            Buffer.BlockCopy(data, 0, result, 0, count);
            return result;
        }
    }
}
