/*
 * Creates one synergy service instance, passes it with the synergy service bindings to a
 * SingletonManagedService host, and opens it; the same instance is kept and exposed through
 * Service.
 */
using System.ServiceModel.Channels;
using PRIRORA.NetworkServiceManagerLib;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// Creates the synergy service and opens it for client requests.
	/// </summary>
	public class SystemStartSequencerSynergyServiceManager
	{
		private readonly SystemStartSequencerSynergyService m_service;

		public SystemStartSequencerSynergyServiceManager()
		{
			m_service = new SystemStartSequencerSynergyService();
			// The host object is not stored; only OpenService is called on it.
			new SingletonManagedService<ISystemStartSequencerSynergyService>(m_service, SystemStartSequencerSynergyBindings.GetServiceBindings(), null).OpenService();
		}

		public SystemStartSequencerSynergyService Service { get { return m_service; } }

	}
}
