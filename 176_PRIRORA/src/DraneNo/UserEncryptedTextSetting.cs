/*
 * Keeps a protected text setting with user storage and raises PropertyChanged with the new text
 * whenever UpdateHardware finds the current value differs from the last one seen.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;

namespace DraneNo
{
	internal class UserEncryptedTextSetting : EncryptedTextGenericFunction
	{
		/// <summary>
		/// Last text reported; it starts as the constructor's alert text, so that initial value
		/// raises no event.
		/// </summary>
		private string m_theData;

		public UserEncryptedTextSetting(FunctionId id, string alert, string[] value)
			: base(new TextValueEventArgs(alert), id.Name, ProtectionScope.LocalMachine)
		{
			m_theData = alert;
			SetFunctions(new EncryptedTextGenericAssignerFunction(id, value, this),
				new UserStorageGenericStorage(this),
				new NoGenericGrouping(this));
		}

		public event EventHandler<string> PropertyChanged;

		/// <summary>
		/// Calls ForceLoad only when the storage is a UserStorageGenericStorage; otherwise it does
		/// nothing.
		/// </summary>
		public void SaveStub()
		{
			(GenericStorage as UserStorageGenericStorage)?.ForceLoad();
		}

		#region overrides

		protected override void UpdateHardware()
		{
			var tempData = CurrentTextValue.TxtValue;
			if (tempData != m_theData)
			{
				m_theData = tempData;
				PropertyChanged?.Invoke(this, tempData);
			}
		}

		#endregion
	}
}
