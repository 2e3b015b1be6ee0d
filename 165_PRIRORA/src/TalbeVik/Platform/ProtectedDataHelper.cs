using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Options;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    internal static class ProtectedDataHelper
    {
        private const int NumHashIterations = 1000;

        private static readonly byte[] mySaltBytes;

        static ProtectedDataHelper()
        {
            if (Options.Options.IsBroadcastFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsLiveFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsDanteControllerFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsNetworkIoUpdaterFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsExercisesFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsGroupSnoopFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsDanteDotNetTestFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsDanteUpdateTestFamily)
            {
                mySaltBytes = new byte[32];
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                mySaltBytes = new byte[32];
            }
            else
            {
                PriroraAssert.Fail("Unknown product family");
            }
        }

        /// <summary>
        ///     Protects input text with the OS, using the password to derive additional entropy.
        ///     (Password and protectionScope must match for protection and unprotection.)
        /// </summary>
        /// <param name="password"></param>
        /// <param name="protectionScope"></param>
        /// <param name="input"></param>
        /// <returns>
        ///     Padded input protected with <see cref="ProtectedData.Protect" />,
        ///     then encoded into Base-64 before being returned.
        /// </returns>
        public static string ProtectString(string input, string password, ProtectionScope protectionScope)
        {
            return Convert.ToBase64String(
                ProtectedData.Protect(
                    AddPadding(Encoding.Unicode.GetBytes(input), 16),
                    DeriveEntropy(password),
                    ToDataProtectionScope(protectionScope)));
        }

        /// <summary>
        ///     Unprotects input text with the OS, using the password to derive additional entropy.
        ///     (Password and protectionScope must match for protection and unprotection.)
        /// </summary>
        /// <remarks>
        ///     To unprotect a string in a user profile, this method must be called
        ///     in the same context as the corresponding Protect method was called.
        /// </remarks>
        /// <param name="password"></param>
        /// <param name="protectionScope"></param>
        /// <param name="input"></param>
        /// <returns>
        ///     Input (previously produced by <see cref="ProtectString" />)
        ///     decoded from Base-64 and unprotected with <see cref="ProtectedData.Unprotect" />.
        /// </returns>
        public static string UnprotectString(string input, string password, ProtectionScope protectionScope)
        {
            byte[] decodeData = RemovePadding(ProtectedData.Unprotect(
                                                  Convert.FromBase64String(input),
                                                  DeriveEntropy(password),
                                                  ToDataProtectionScope(protectionScope)));
            return Encoding.Unicode.GetString(decodeData);
        }

        private static DataProtectionScope ToDataProtectionScope(ProtectionScope protectionScope)
        {
            switch (protectionScope)
            {
                case ProtectionScope.Universal:
                    throw new ArgumentOutOfRangeException("protectionScope", "Universal protection scope not supported");
                case ProtectionScope.PerProductPerMachine:
                case ProtectionScope.LocalMachine:
                    return DataProtectionScope.LocalMachine;
                case ProtectionScope.PerProductPerUserPerMachine:
                default:
                    return DataProtectionScope.CurrentUser;
            }
        }

        private static byte[] DeriveEntropy(string password)
        {
            using (var k1 = new Rfc2898DeriveBytes(password ?? "not provided", mySaltBytes, NumHashIterations, HashAlgorithmName.SHA256))
            {
                return k1.GetBytes(mySaltBytes.Length);
            }
        }

        // Padding added to input prior to protection: zeros, followed by a final byte holding the padding length.
        private static byte[] AddPadding(byte[] input, int blockSize)
        {
            var inputLen = input.Length;
            var padLen = blockSize - (inputLen % blockSize);

            if (padLen > 0xFF)
                throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", padLen));

            var totalSize = inputLen + padLen;
            var output = new byte[totalSize];
            Buffer.BlockCopy(input, 0, output, 0, inputLen);
            for (var i = inputLen; i < totalSize - 1; i++)
            {
                output[i] = 0;
            }
            output[totalSize - 1] = (byte)(padLen);
            return output;
        }

        /// <remarks>
        ///     Inverse of <see cref="AddPadding(byte[], int)" />
        /// </remarks>
        /// <param name="input"></param>
        /// <returns></returns>
        private static byte[] RemovePadding(byte[] input)
        {
            var inputSize = input.Length;
            var padLen = input[inputSize - 1];

            // Condition of invalid padding determination depends on how padding occurs. Attacker
            // knowledge may be revealed based on how the different responses.
            // see: https://tools.ietf.org/html/rfc5246#section-6.2.3.2
            if ((padLen == 0) || (padLen > inputSize))
            {
                throw new CryptographicException(string.Format("Invalid padding length received ({0})", padLen));
            }

            var actualSize = (inputSize - padLen);
            var output = new byte[actualSize];
            Buffer.BlockCopy(input, 0, output, 0, actualSize);
            return output;
        }
    }
}
