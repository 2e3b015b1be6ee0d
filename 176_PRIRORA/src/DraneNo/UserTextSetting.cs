/*
 * Text function that remembers the last text value it has seen and raises
 * queryEnabledAndgeneratorID with the new text whenever UpdateHardware finds the current value has
 * changed. The constructor seeds the remembered value with the initial string, so the initial
 * value alone raises no event. SaveStub forces a load only when the storage is a
 * UserStorageGenericStorage.
 */
namespace DraneNo
{
	using System;
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.NetworkTypes;
	
	internal class UserTextSetting : TextGenericFunction
	{
		private string textGenericFunctionStringValue;
	
		public UserTextSetting(FunctionId functionId, string stubPatternControlInitialStringValue, string[] value)
			: base(new TextValueEventArgs(stubPatternControlInitialStringValue), false)
		{
			textGenericFunctionStringValue = stubPatternControlInitialStringValue;
			SetFunctions(
				new TextGenericAssignerFunction(
					functionId,
					value,
					this),
				new UserStorageGenericStorage(this),
				new NoGenericGrouping(this)
			);
		}

		public event EventHandler<string> queryEnabledAndgeneratorID;

		public void SaveStub()
		{
			(GenericStorage as UserStorageGenericStorage)?.ForceLoad();
		}

		protected override void UpdateHardware()
		{
			var textGenericFunctionCurrentStringValue = CurrentTextValue.TxtValue;

			// Example: remembered "a"; a current value of "a" does nothing, while "b" is stored
			// and raised.
			if (textGenericFunctionCurrentStringValue != textGenericFunctionStringValue)
			{
				textGenericFunctionStringValue = textGenericFunctionCurrentStringValue;

				queryEnabledAndgeneratorID?.Invoke(this, textGenericFunctionCurrentStringValue);
			}
		}
	}
}
