namespace PRIRORA.IODevice
{
	/// <summary>
	/// Supplies both an internal and a user-facing name for diagnostics output.
	/// </summary>
	public interface IDiagnosticComponent
	{
		/// <summary>
		/// The programmatic name of the component; it is the name of the object at runtime.
		/// </summary>
		string SystemName { get; }

		/// <summary>
		/// The user-friendly name and component, something that makes sense to users, such as "Audio 1 Input Stream A".
		/// </summary>
		string UserFriendlyName { get; }
	}
}
