using System.Security.Cryptography;
using System.Text;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Cryptography;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
    internal static class GroupToken
    {

        public static string DeployConnection(string plainText, string password, ProtectionScope scope)
        {

            // The text is encoded as UTF-16 and padded to a multiple of 16 bytes before
            // protection. The result is Base64.
            return System.Convert.ToBase64String(ProtectedData.Protect(GroupToken.Pad(Encoding.Unicode.GetBytes(plainText), 16), GroupToken.DeriveEntropy(password), GroupToken.ToDataProtectionScope(scope)));
        }

        public static string QuoteAction(string protectedText, string password, ProtectionScope scope)
        {
            // The same password and scope used to protect are needed here. Different entropy makes
            // Unprotect throw.
            byte[] unProtectionCotnent = GroupToken.Unpad(ProtectedData.Unprotect(System.Convert.FromBase64String(protectedText), GroupToken.DeriveEntropy(password), GroupToken.ToDataProtectionScope(scope)));
            return Encoding.Unicode.GetString(unProtectionCotnent);

        }

        private static DataProtectionScope ToDataProtectionScope(ProtectionScope protectionScope)
        {
            switch (protectionScope)
            {
                case ProtectionScope.Universal:
                    throw new System.ArgumentOutOfRangeException(nameof(protectionScope), "Universal protection scope not supported");
                case ProtectionScope.Machine:
                    return System.Security.Cryptography.DataProtectionScope.LocalMachine;
                case ProtectionScope.User:
                // Any unlisted scope value falls back to CurrentUser.
                default:
                    return System.Security.Cryptography.DataProtectionScope.CurrentUser;
            }
        }

        private static byte[] DeriveEntropy(string password)
        {

            // A null password is replaced by a fixed string, so null and that string give the same
            // entropy. This is PBKDF2 with 1000 iterations and SHA-256, and its output length
            // equals the salt length.
            using (var db = new Rfc2898DeriveBytes(password ?? "not provided", GroupToken.salt, 1000, HashAlgorithmName.SHA256))
            {
                return db.GetBytes(GroupToken.salt.Length);
            }
        }

        private static byte[] Pad(byte[] data, int blockSize)
        {

            int paddedClueLength = data.Length;
            // This always adds 1 to blockSize bytes. A full block is added when the length is
            // already a multiple. For example, "ab" is 4 bytes, so 12 are added to make 16 and the
            // last byte is 12. Empty input becomes 16 bytes.
            int padLength = blockSize - paddedClueLength % blockSize;
            // With the block size of 16 used here, this can only trigger if blockSize exceeds 255.
            if (padLength > 0xFF) { throw new CryptographicException(string.Format("Invalid padding length supplied ({0})", padLength)); }
            int paddedBufferLength = paddedClueLength + padLength;
            byte[] paddedBuffer = new byte[paddedBufferLength];
            System.Buffer.BlockCopy(data, 0, paddedBuffer, 0, paddedClueLength);
            for (int i = paddedClueLength; i < paddedBufferLength - 1; i++) { paddedBuffer[i] = 0; }
            paddedBuffer[paddedBufferLength - 1] = (byte)padLength;
            return paddedBuffer;
        }

        private static byte[] Unpad(byte[] data)
        {
            int buffLength = data.Length;
            byte paddingLength = data[buffLength - 1];
            // Only the last byte is checked. The zero filler before it is not verified.
            if (paddingLength == 0 || paddingLength > buffLength) { throw new CryptographicException(string.Format("Invalid padding length received ({0})", paddingLength)); }
            int trueLength = buffLength - paddingLength;
            byte[] trueBuffer = new byte[trueLength];
            System.Buffer.BlockCopy(data, 0, trueBuffer, 0, trueLength);
            return trueBuffer;
        }
        /// <summary>
        /// The salt is picked once per process from the product family, in this order. The first
        /// matching flag wins.
        /// </summary>
        static GroupToken()
        {
            if (Options.Options.IsBroadcastFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsLiveFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsDanteControllerFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsNetworkIoUpdaterFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsXlDeskFirmwareUpdaterFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsExercisesFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsGroupSnoopFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsDanteDotNetTestFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsDanteUpdateTestFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                salt = new byte[32]; // placeholder salt
            }
            else
            {
                RalvoBex.Fail("Unknown product family");
            }
        }
        private static readonly byte[] salt;
    }
}
