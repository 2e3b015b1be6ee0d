using PRIRORA.IODevice.Behaviours;

namespace IODevice
{
	/// <summary>
	/// Binds an enum member to its parameter factory and the remaining attributes (behaviours) declared on it.
	/// </summary>
	internal sealed class PaneEventArgsPaneEditor
	{
		public PaneEventArgsPaneEditor()
		{
		}

		public PRIRORA.IODevice.Control.ParameterFactory Factory { get; set; }
		/// <summary>
		/// Holds every attribute on the member except the factory attribute, and may be empty.
		/// </summary>
		public object[] Behaviours { get; set; }

		/// <summary>
		/// Shared instance with a null Factory and null Behaviours.
		/// </summary>
		public static readonly PaneEventArgsPaneEditor valuesDisposed = new PaneEventArgsPaneEditor();
	}
}
