// ReSharper disable once CheckNamespace
namespace PRIRORA.DraneNo
{
	using System;
	using DanteFacade;

	/// <summary>
	/// Metering service with start and stop, removal by DeviceId, and disposal.
	/// </summary>
	public interface IServesMetering : IDisposable
	{
		void Start();

		void Stop();

		void RemoveDevice(DeviceId deviceId);
	}

	/// <summary>
	/// Adds client connection; ConnectClient reports success as a bool.
	/// </summary>
	public interface IServesMetering<TMeteringClient> : IServesMetering
	{
		bool ConnectClient(TMeteringClient meteringClient);

		void DisconnectClient(TMeteringClient client);
	}
}
