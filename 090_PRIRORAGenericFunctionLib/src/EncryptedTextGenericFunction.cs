/*
 * A text generic function that stores only an encrypted form of its value. The constructor and
 * SetValue encrypt plain text with the stored password and protection scope before handing it to
 * the base, so CurrentValue holds the encrypted text. CurrentTextValue decrypts that stored text
 * on every read.
 */
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// EncryptedTextGenericFunction
    /// 
    /// A Generic Function where the value is encrypted to internal storage.
    /// Values set on/off or read in/out will be encrypted/decrypted when
    /// set/getting the value.
    /// </summary>
    public abstract class EncryptedTextGenericFunction : GenericFunction
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(EncryptedTextGenericFunction), System.Diagnostics.SourceLevels.Information);

        private string Password { get; }
        private ProtectionScope ProtectionScope { get; }

        /// <summary>
        /// The initial value is encrypted before the base constructor runs, so the parameters are
        /// used directly because the properties are not assigned yet. By default the password is
        /// null and the scope is the current user.
        /// </summary>
        protected EncryptedTextGenericFunction(TextValueEventArgs initValue, string password = null, ProtectionScope protectionScope = ProtectionScope.DATAPROTECTION_SCOPE_CURRENT_USER) :
            base(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(initValue.TxtValue, password, protectionScope)))
        {
            Password = password;
            ProtectionScope = protectionScope;
        }

        public override void SetValue(ValueEventArgs desiredDisplayVal, bool dontIgnoreOnRecallThread = false, FunctionNewValueOrigin valueOrigin = FunctionNewValueOrigin.Unknown)
        {
            if (desiredDisplayVal is TextValueEventArgs textVal)
            {
                base.SetValue(new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(textVal.TxtValue, Password, ProtectionScope)), dontIgnoreOnRecallThread, valueOrigin);
            }
            else
            {
                // A value that is not text is only logged and dropped, and the current value stays
                // as it was.
                Logger.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Value to set must be a TextValueEventArgs");
            }
        }

        public TextValueEventArgs CurrentTextValue
        {
            get
            {
                if (CurrentValue is TextValueEventArgs currentVal)
                {
                    // The value is decrypted on each access and wrapped in a new
                    // TextValueEventArgs, so the stored encrypted text is never handed out.
                    return new TextValueEventArgs(Cryptography.CryptographyProvider.Decrypt(currentVal.TxtValue, Password, ProtectionScope));
                }
                else
                {
                    Logger.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CurrentValue is not a TextValueEventArgs");
                    // Callers must be ready for null, which is returned when CurrentValue is not
                    // text.
                    return null;
                }
            }
        }
    }
}
