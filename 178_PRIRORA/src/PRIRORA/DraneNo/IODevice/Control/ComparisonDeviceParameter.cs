using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Host output parameter only. Displays the outcome of a comparison between two values passed using the 
	/// set functions. Comparison is done using either custom comparison function or by using reference equality.
	/// </summary>
	public sealed class ComparisonDeviceParameter : BoolDeviceParameter
	{
		public ComparisonDeviceParameter(ParameterContext context) : base(context)
		{
			Name = context.Name;
		}

		/// <summary>
		/// A null function switches the comparison back to reference equality; the flag is not
		/// refreshed until one of the objects is set again.
		/// </summary>
		public void SetComparisonFunction(System.Func<object, object, bool> function) {
			comparisonFunction = function;
		}

		/// <summary>
		/// Each setter recomputes the flag at once, so with only one side set the result compares
		/// against null.
		/// </summary>
		public void SetObjectOne(object object1) {
			firstObject = object1;
			RefreshValue();
		}

		public void SetObjectTwo(object object2) {
			secondObject = object2;
			RefreshValue();
		}

		#region Implementation of abstracts in DeviceParameter<T1,T2>

		/// <summary>
		/// Custom to this subclass. 
		/// </summary>
		public override bool CanSetValueInHost
		{
			// The flag only reports a comparison, so the host can never write it.
			get { return false; }
		}

		/// <summary>
		/// Custom to this subclass. Always returns false
		/// </summary>
		protected override bool SetValueInHost(bool formattedValue)
		{
			return false;
		}

		/// <summary>
		///  Compare the data that has been passed using the given delegate or reference equality if the delegate is null
		/// </summary>
		public override bool GetCurrentNativeValue(out bool nativeValue)
		{
			if (comparisonFunction != null) {
				nativeValue = comparisonFunction(firstObject, secondObject);
				return true;
			}
			// Reference equality: two boxed values that are equal, or two equal strings built
			// separately, can still compare false.
			nativeValue = firstObject == secondObject;
			return true;
		}

		#endregion

		private System.Func<object, object, bool> comparisonFunction;
		private object firstObject;
		private object secondObject;
	}
}
