/*
 * An integer device parameter whose accepted values can be limited to a fixed set. The set check
 * runs in both conversions and before a host write, so a value outside the set fails conversion
 * and is not sent. A null set accepts any integer. Native reads, host writes and propagation
 * checks go through SlavedToPriroraConMonDeviceComponentExtensions.Instance with the assigned
 * manager, as in the other con-mon parameters.
 */
using System.Linq;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Provides memory storage for an <see langword="int"/> value, optionally restricted within a list of integers,
	/// implementing an <see cref="IntParameter"/> control parameter.
	/// </summary>
	/// <remarks>Implements <see cref="ISupportsConMonValueManager"/>.</remarks>
	public sealed class IntDeviceParameter : DeviceParameter<int, int>, ISupportsConMonValueManager
	{
		/// <summary>
		/// Null means unrestricted, while an empty array rejects every value because Contains finds
		/// nothing.
		/// </summary>
		readonly int[]? permittedIntegers;
		IConMonValueManager? conMonValueManager;

		public IntDeviceParameter(ParameterContext context, int[]? integerSet, int? defaultValue = default)
			: base(context.Host)
		{
			permittedIntegers = integerSet;
			Name = context.Name;
			// Without a default, no initial formatted value is set during construction.
			if(defaultValue != null)
			{
				InitialiseFormattedValue(defaultValue.Value);
			}
		}

		/// <summary>
		/// Fixes the parameter to one value. For example, a value of 3 gives the permitted set {3}
		/// and the initial value 3, so any other request fails the permit check.
		/// </summary>
		public IntDeviceParameter(ParameterContext context, int value)
			: this(context, new[] { value }, value)
		{}

		IConMonValueManager? ISupportsConMonValueManager.ConMonValueManager
		{
			get => conMonValueManager;
			set => conMonValueManager = value;
		}

		public override void BuildNetParameter()
		{
			NetParameter = new IntParameter(Name, this);
		}

		bool IsPermittedValue(int value)
		{
			return permittedIntegers == null || permittedIntegers.Contains(value);
		}

		protected override bool SetValue(string paramValue)
		{
			// Text that int.TryParse rejects returns false without requesting a set.
			return int.TryParse(paramValue, out var parsedValue) && RequestSet(parsedValue);
		}

		/// <summary>
		/// Reports the permitted set through AsString, or "integer" when unrestricted.
		/// </summary>
		public override string AcceptedValues => permittedIntegers?.AsString() ?? "integer";

		protected override bool AreConsideredEqual(int first, int second) => first == second;

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out int nativeValue)
		{
			nativeValue = formattedValue;
			// The value is copied unchanged, and the return only says whether it is permitted. For
			// example, with the set {1,2}, an input of 5 gives nativeValue 5 and returns false.
			return IsPermittedValue(formattedValue);
		}

		public override bool ConvertNativeValueToFormattedValue(int nativeValue, out int formattedValue)
		{
			formattedValue = nativeValue;
			return IsPermittedValue(formattedValue);
		}

		public override bool GetCurrentNativeValue(out int nativeValue)
		{
			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(conMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(int formattedValue)
		{
			// The permit check short-circuits before the host write, so a disallowed value is not
			// sent.
			return IsPermittedValue(formattedValue) && SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(this, conMonValueManager, formattedValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(int nativeValue, bool isValueFromBulkStatus)
		{
			if(!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue<int, int>(nativeValue, this))
			{
				return false;
			}

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(conMonValueManager, null);
	}
}
