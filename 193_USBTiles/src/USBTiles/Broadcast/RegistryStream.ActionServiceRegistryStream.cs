namespace USBTiles.Broadcast
{
	/// <summary>
	/// Defines some global constants.
	/// </summary>
	internal class ActionServiceRegistryStream
	{
		/// <summary>
		/// The animation refresh delay, in milliseconds.
		/// </summary>
		public const ushort valuesDisposed = 414;
	}
}
