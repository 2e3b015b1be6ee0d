namespace PRIRORA.IODevice.Snapshotting
{
	using Control;
	using System;

	/// <summary>
	/// An IODevice interface that is snapshotted should be extended by this interface if the underlying adjustable parameters
	/// are described by the TEnum Enum generic type.
	/// </summary>
	public interface ISnapshottable<TEnum> : ISnapshottable
        where TEnum : struct
	{
		/// <summary>
		/// The parameters to capture, keyed by TEnum members, as built by ParameterRangeBuilder.
		/// </summary>
		EnumeratedParametersCollection<TEnum> SnapshotParameters { get; }
	}
}
