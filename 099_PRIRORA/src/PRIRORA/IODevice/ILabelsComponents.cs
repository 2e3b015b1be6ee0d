namespace PRIRORA.IODevice
{
	/// <summary>
	/// Implemented by renderer plugins to convey how route components (<see cref="RouteComponent"/>) are represented in
	/// 'human-e' form.
	/// </summary>
	public interface ILabelsComponents
	{
		/// <summary>
		/// Gets the full-length title for a given I/O index.
		/// </summary>
		/// <param name="component">The component, as defined in the Component enum, whose title to get.</param>
		/// <returns>The title for the caller-supplied route Component (as per the interface declaration).</returns>
		string GetTitle(int component);

		/// <summary>
		/// Gets a one character label for a given I/O index.
		/// </summary>
		/// <param name="component">The component, as defined in the Component enum, whose title to get.</param>
		/// <returns>The title for the caller-supplied route Component (as per the interface declaration).</returns>
		string GetShortLabel(int component);
	}
}
