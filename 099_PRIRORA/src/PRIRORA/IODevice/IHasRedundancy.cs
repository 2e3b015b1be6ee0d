namespace PRIRORA.IODevice
{
	using PRIRORA.NetworkTypes.IODevice;
	using System;

	/// <summary>
	/// Every redundancy component is also diagnosable through IDiagnosticComponent.
	/// </summary>
	public interface IHasRedundancy : IDiagnosticComponent
	{
		/// <summary>
		/// Identifies the component across hosts, unlike a per-host index.
		/// </summary>
		int GlobalIndex { get; }

		Redundancy Redundancy { get; }

        /// <summary>
        /// Update the current redundancy status of this component.
        /// </summary>
        /// <param name="newRedundancyStatus">The redundancy status to set.</param>
        void UpdateRedundancyStatus(NetworkTypes.Redundancy.RedundancyStatus newRedundancyStatus);

		/// <summary>
		/// Raised when Redundancy changes, for example after UpdateRedundancyStatus.
		/// </summary>
		event EventHandler<RedundancyEventArgs> RedundancyChanged;
	}
}
