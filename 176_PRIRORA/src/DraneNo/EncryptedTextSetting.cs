/*
 * Keeps a text setting stored per user and raises TextChanged only when its stored text really
 * changes. The constructor seeds the cached text with the input, and UpdateHardware compares each
 * new value against that cache.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace DraneNo
{
    internal class EncryptedTextSetting : EncryptedTextGenericFunction
    {
        public event EventHandler<string> TextChanged;
        private string currentText;

        public EncryptedTextSetting(FunctionId function, string input, string[] trans)
            : base(new TextValueEventArgs(input), function.Name, ProtectionScope.CurrentUser)
        {
            currentText = input;
            SetFunctions(new EncryptedTextGenericAssignerFunction(function, trans, this),
                         new UserStorageGenericStorage(this),
                         new NoGenericGrouping(this));
        }

        /// <summary>
        /// Does nothing if the storage is not a UserStorageGenericStorage.
        /// </summary>
        public void ForceLoad()
        {
            (GenericStorage as UserStorageGenericStorage)?.ForceLoad();
        }

        protected override void UpdateHardware()
        {
            var newValue = CurrentTextValue.TxtValue;
            // The first call with text equal to the constructor input raises no event.
            if(newValue != currentText)
            {
                currentText = newValue;
                TextChanged?.Invoke(this, newValue);
            }
        }
    }
}
