using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.GpiIO
{
    /// <summary>
    /// A GPIO port pairs received input states with transmitted output states under one uid.
    /// </summary>
    public interface IGpioPort
	{
		/// <summary>
		/// The unique-id of this port
		/// </summary>
		int Uid { get; }

		/// <summary>
		/// Provides access to the values of the output. In order to change the output values, use the setter methods in OutputDriverBase
		/// </summary>
		OutputDriverBase Output { get; }

		/// <summary>
		/// Occurs when this port received new input.
		/// </summary>
		event System.EventHandler<GpiStatesEventArgs> ReceivedInput;

		/// <summary>
		/// Occurs when new output is configured (the outputs are transmitted to the remote device).
		/// </summary>
		event System.EventHandler<GpoStatesEventArgs> TransmittedOutput;
	}
    /// <summary>
    /// A routable trigger source that also exposes the current state of every GPI leg.
    /// </summary>
    public interface IGpiSource : ITriggerSignalSource<GpiInputEventArgs>
	{
		/// <summary>
		/// Stores the state of each GPI leg.
		/// </summary>
		GpioCollection States { get; }

		/// <summary>
		/// Raised when the state of one or more GPIs changed.
		/// </summary>
		event System.EventHandler<GpiStatesEventArgs> StatesChanged;
	}
}
