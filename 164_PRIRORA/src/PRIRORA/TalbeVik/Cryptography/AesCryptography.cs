using System;
using System.IO;
using System.Security.Cryptography;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class AesCryptography
    {
        private static readonly byte[] salt =
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };


        /// <summary>
        /// Output layout, before Base64: a 4-byte IV length, the IV, then the ciphertext. Decrypt
        /// reads it back in that order.
        /// </summary>
        public static string Encrypt(string input, string password)
        {
            using (var aes = Aes.Create())
            {
                // KeySize is in bits, so a 256-bit key asks DeriveKey for 32 bytes.
                aes.Key = DeriveKey(password, aes.KeySize / 8);
                using (var memoryStream = new MemoryStream())
                {
                    // The IV is written before the CryptoStream is opened, so it stays in plain
                    // form ahead of the ciphertext.
                    WriteIv(aes.IV, memoryStream);
                    using (var cryptoStream =
                           new CryptoStream(memoryStream, aes.CreateEncryptor(aes.Key, aes.IV), CryptoStreamMode.Write))
                    {
                        using (var streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(input);
                        }

                        // This runs after the writer is disposed, which also closes the
                        // CryptoStream and flushes the final padded block. Reading the buffer
                        // earlier would drop that block.
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }


        public static string Decrypt(string input, string password)
        {
            var payload = Convert.FromBase64String(input);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, aes.KeySize / 8);
                using (var memoryStream = new MemoryStream(payload))
                {
                    // ReadIv moves the stream past the length and IV, so the decryptor starts at
                    // the first ciphertext byte.
                    aes.IV = ReadIv(memoryStream);
                    using (var cryptoStream =
                           new CryptoStream(memoryStream, aes.CreateDecryptor(aes.Key, aes.IV), CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }

        private static byte[] DeriveKey(string password, int keyLength)
        {
            // The same password and salt always give the same key, which is how Decrypt recreates
            // Encrypt's key. A null password falls back to a fixed string on both sides.
            using (var deriveBytes = new Rfc2898DeriveBytes(password ?? "not provided", salt))
            {
                return deriveBytes.GetBytes(keyLength);
            }
        }


        private static void WriteIv(byte[] iv, MemoryStream stream)
        {
            // BitConverter uses the machine's byte order, so the reader needs the same order.
            stream.Write(BitConverter.GetBytes(iv.Length), 0, 4);

            stream.Write(iv, 0, iv.Length);
        }


        private static byte[] ReadIv(MemoryStream stream)
        {
            var lengthBytes = new byte[4];
            // Fewer than 4 bytes means the payload cannot hold a length prefix.
            if (stream.Read(lengthBytes, 0, lengthBytes.Length) != lengthBytes.Length)
            {
                throw new CryptographicException("Could not recover IV length from stream");
            }

            var iv = new byte[BitConverter.ToInt32(lengthBytes, 0)];
            if (stream.Read(iv, 0, iv.Length) != iv.Length)
            {
                throw new CryptographicException("Could not recover IV from stream");
            }

            return iv;
        }
    }
}
