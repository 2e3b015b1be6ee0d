namespace PRIRORA.IODevice
{
	using NetworkTypes;
    using System;

	/// <summary>
	/// Describes a component that has a current sample rate.
	/// </summary>
	public interface IHasSampleRate : IDiagnosticComponent
	{
		/// <summary>
		/// Changes to this value are announced by SampleRateChanged.
		/// </summary>
		SampleRate SampleRate { get; }

		event EventHandler<SampleRateEventArgs> SampleRateChanged;
	}
}
