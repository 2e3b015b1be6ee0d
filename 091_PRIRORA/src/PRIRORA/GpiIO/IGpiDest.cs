using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.GpiIO
{
	/// <summary>
	/// Defines a GPI destination which typically has a GPO port connected to the GPI port in order to receive events.
	/// </summary>
	public interface IGpiDest : ITriggerSignalDest<IGpiSource, GpiInputEventArgs>
	{
		/// <summary>
		/// Stores the state of each GPI leg.
		/// </summary>
		GpioCollection States { get; }

		/// <summary>
		/// Raised when the state of one or more GPIs changed.
		/// </summary>
		event System.EventHandler<GpoStatesEventArgs> StatesChanged;

		/// <summary>
		/// Raised when this destination detects input from the connected source.
		/// </summary>
		event System.EventHandler<GpiInputEventArgs> DetectedActivity;
	}
}
