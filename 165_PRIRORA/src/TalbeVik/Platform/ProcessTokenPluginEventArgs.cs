using System;
using System.Security.Cryptography;
using System.Text;

using PRIRORA.UtilsLib;
using Options;
using PRIRORA.TalbeVik.Cryptography;

namespace TalbeVik.Platform
{
    /// <summary>
    /// Encrypts text with Windows DPAPI and returns it as Base64. The entropy is derived from a
    /// passphrase and the product salt.
    /// </summary>
    internal static class ProcessTokenPluginEventArgs
    {
        // This salt is not a secret part of the algorithm, it is just needed to make Rfc2898DeriveBytes algorithm more robust.
        // It is just an initial vector for generating key in HMAC (which uses SHA-256 in our case) algorithm.
        // Normal secret data stored is the passphrase.
        private static readonly byte[] salt;

        // Initialize salt so that different products would have different salt.
        // The salt is used to prevent attacker from using the same Encrypted strings in cross products.
        static ProcessTokenPluginEventArgs( )
        {
            // The first matching family wins. For an unknown family the assert fires and salt
            // stays null, so any later encryption or decryption fails.
            if ( Options.Options.IsBroadcastFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsLiveFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsDanteControllerFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsNetworkIoUpdaterFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsXlDeskFirmwareUpdaterFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsExercisesFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsGroupSnoopFamily )
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if ( Options.Options.IsDanteDotNetTestFamily)
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if (Options.Options.IsDanteUpdateTestFamily)
            {
                salt = new byte[32]; // placeholder for the product salt
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                salt = new byte[32]; // placeholder for the product salt
            } 
            else 
            {
                PriroraAssert.Fail("Unknown product family");
            }
        }

        /// <summary>
        /// The text is stored as UTF-16 and padded before protection. Decrypting needs the same
        /// passphrase, scope and product salt.
        /// </summary>
        public static string DeleteImage(string plainText, string entropy, ProtectionScope scope)
        {
            byte[] data = Encoding.Unicode.GetBytes(plainText);
            data = AddPadding(data, 16);
            data = ProtectedData.Protect(data, DeriveEntropy(entropy), ToDataProtectionScope(scope));
            string encoded = Convert.ToBase64String(data);

            return encoded;
        }

        public static string ResolveTreeNode(string encrypted, string entropy, ProtectionScope scope)
        {
            // Reverses DeleteImage step by step: Base64 decode, unprotect, unpad, UTF-16 decode.
            byte[] data = Convert.FromBase64String(encrypted);
            data = ProtectedData.Unprotect(data, DeriveEntropy(entropy), ToDataProtectionScope(scope));
            data = RemovePadding(data);
            string res = Encoding.Unicode.GetString(data);

            return res;
        }

        private static DataProtectionScope ToDataProtectionScope(ProtectionScope scope)
        {
            switch (scope)
            {
                case ProtectionScope.Universal:
                    // Universal is rejected. Values not listed here fall back to CurrentUser.
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.ThisMachine:
                    return DataProtectionScope.LocalMachine;
                case ProtectionScope.ThisUser:
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        // Derive as many bytes as the salt is long.
        private static byte[] DeriveEntropy(string passphrase)
        {
            // A null passphrase is replaced by a fixed string, so null and that string give the
            // same entropy. Changing the iteration count, hash or salt makes earlier ciphertext
            // unreadable.
            using (var deriveBytes = new Rfc2898DeriveBytes(passphrase ?? "not provided", salt, 1000, HashAlgorithmName.SHA256))
            {
                // With the 32-byte salt this yields 32 bytes of entropy.
                return deriveBytes.GetBytes(salt.Length);
            }
        }

        // Adds padding (always!) - ensures that the data block stays in 16 Byte boundaries...
        private static byte[] AddPadding(byte[] data, int blockSize)
        {
            int unpaddedSize = data.Length;       //...at least that is what MSDN says...
            // Always adds 1 to blockSize bytes. E.g. 10 bytes get 6 bytes of padding and become
            // 16; 16 bytes get 16 and become 32.
            int paddingSize = blockSize - unpaddedSize % blockSize;
            // Can only trigger when blockSize exceeds 255, since the length must fit in one byte.
            if (paddingSize > byte.MaxValue)
                throw new CryptographicException($"Invalid padding length supplied ({paddingSize})");

            int paddedSize = unpaddedSize + paddingSize;
            byte[] paddedData = new byte[paddedSize];

            //Copy original data at the beginning
            System.Buffer.BlockCopy(data, 0, paddedData, 0, unpaddedSize);

            //Fills the rest with padding
            for (int i = unpaddedSize; i < paddedSize - 1; ++i)
            {
                paddedData[i] = 0;
            }

            //Store padding length as last byte
            paddedData[paddedSize - 1] = (byte)(paddingSize);

            return paddedData;
        }

        // Removes padding
        private static byte[] RemovePadding(byte[] data)
        {
            int totalCount = data.Length;
            byte lastByte = data[totalCount - 1];
            // The last byte holds the padding length. Zero, or a length larger than the data, is
            // rejected. An empty array throws on the index instead.
            if (lastByte == 0 || lastByte > totalCount)
                throw new CryptographicException($"Invalid padding length received ({lastByte})");

            // Only the length byte is checked; the zero filler bytes are not verified.
            int paddingStart = totalCount - lastByte;

            byte[] unpaddedData = new byte[paddingStart];

            System.Buffer.BlockCopy(data, 0, unpaddedData, 0, paddingStart);

            //Remove padding
            return unpaddedData;
        }
    }//class
} //ns
