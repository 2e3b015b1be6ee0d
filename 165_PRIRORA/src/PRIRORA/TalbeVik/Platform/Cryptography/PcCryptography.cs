using System;
using System.Diagnostics;
using PRIRORA.TalbeVik.Cryptography;
using TalbeVik.Platform;

namespace PRIRORA.TalbeVik.Platform.Cryptography
{
    public class PcCryptography : IProvidesCryptography
    {
        private readonly TraceSource _log;
        public PcCryptography(TraceSource trace)
        {
            _log = trace;
        }

        public string Encrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal)
        {
            try
            {
                switch (protectionScope)
                {
                    case ProtectionScope.Universal:
                        return AesCryptography.Encrypt(input, password);
                    default:
                        return ProtectedDataHelper.ProtectString(input, password, protectionScope);
                }
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "Failed to encrypt with: {0}", e);
                return string.Empty;
            }
        }

        public string Decrypt(string input, string password = null, ProtectionScope protectionScope = ProtectionScope.Universal)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(input))
                {
                    throw new ArgumentException(
                        string.Format(
                            "String to decrypt must be a previously encoded Base-64 string. (input: \"{0}\", protectionScope: {1})",
                            input, protectionScope), "input");
                }
                switch (protectionScope)
                {
                    case ProtectionScope.Universal:
                        return AesCryptography.Decrypt(input, password);
                    default:
                        return ProtectedDataHelper.UnprotectString(input, password, protectionScope);
                }
            }
            catch (Exception e)
            {
                _log.TraceEvent(TraceEventType.Error, 0, "Failed to decrypt with: {0}", e);
                return string.Empty;
            }
        }
    }
}
