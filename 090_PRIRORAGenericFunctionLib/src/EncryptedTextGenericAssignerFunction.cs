/*
 * Turns a linked encrypted text input into its decrypted value for assignment, while reporting a
 * fixed "<encrypted>" placeholder as display output. The decryption key comes from the function's
 * own identity values (name, regularity, regular, index) through GetPassword. CollatePrepareData
 * puts that same key into the prepare data before the base collation runs. AssignerAction rejects
 * any input that is not text by tracing an error and throwing.
 */
using System;
using System.Diagnostics;
 using System.Globalization;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Cryptography;

namespace PRIRORA.GenericFunctionLib
{
    public class EncryptedTextGenericAssignerFunction : GenericAssignerFunction
    {
        public EncryptedTextGenericAssignerFunction(FunctionId functionId, string[] legends, EncryptedTextGenericFunction genFunc)
            : base(functionId, DisplayAs.Encrypted, legends, genFunc, DisplayUnits.None)
        {
        }

        public EncryptedTextGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EncryptedTextGenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EncryptedTextGenericAssignerFunction");
        /// <summary>
        /// One shared placeholder instance, returned by every ConvertToOutput call, so the
        /// decrypted text is never the display output.
        /// </summary>
        private static readonly TextValueEventArgs encryptedDisplayValue = new TextValueEventArgs("<encrypted>");

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            TextValueEventArgs linkedTextValue = linkedRawInputVal as TextValueEventArgs;
            if (linkedTextValue == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, String.Format("linkedRawInputVal is not a TextValueEventArgs, it is {0}", linkedRawInputVal.GetType()));
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a TextValueEventArgs");
            }

            // Decrypts with the identity-derived password at machine protection scope, and the
            // result becomes the assigned value.
            TextValueEventArgs assignmentVal = new TextValueEventArgs(
                TalbeVik.Cryptography.Cryptography.CryptographyProvider.Decrypt(
                    linkedTextValue.TxtValue, 
                    GetPassword(),
                    ProtectionScope.Machine));
            return assignmentVal;
            }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            // Ignores all three inputs and returns the same placeholder instance whatever the
            // current value is.
            return encryptedDisplayValue;
        }

        protected override void CollatePrepareData()
        {
            EncryptedTextPrepareEventArgs encryptedTextPrepareEventArgs;
            // Reuses the existing prepare data when there is one; otherwise it creates the data
            // and keeps a typed reference to it.
            if (PrepareData == null)
            {
                PrepareData = encryptedTextPrepareEventArgs = new EncryptedTextPrepareEventArgs();
            }
            else
            {
                encryptedTextPrepareEventArgs = PrepareData as EncryptedTextPrepareEventArgs;
            }

            // Set before base.CollatePrepareData, so the password is already in the prepare data
            // when the base collation runs.
            encryptedTextPrepareEventArgs.Password = GetPassword();
            base.CollatePrepareData();
        }

        private string GetPassword()
        {
            // Formats the 64-bit hash of the four identity values with the invariant culture, so
            // the digits do not vary with the thread's culture.
            return FunctionId.GetHashCodeU64(Name, Regularity, Regular, Index).ToString(CultureInfo.InvariantCulture);
        }
    }
}
