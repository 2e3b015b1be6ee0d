/*
 * Maps IntPtr keys to Device objects. Every operation locks the dictionary itself. Register
 * refuses a key that is already present. A missing key makes Deregister return false and Get
 * return null, without throwing.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Routing;

namespace DanteFacade
{

internal class DeviceRegistry2
{
	Dictionary<IntPtr, Device> m_instances = new Dictionary<IntPtr, Device>();

	public bool Register( IntPtr key, Device value )
	{
		lock ( m_instances )
		{
			if ( m_instances.ContainsKey( key ) == true )
			{
				return false;
			}

			m_instances.Add( key, value );
			return true;
		}
	}

	public bool Deregister( IntPtr key )
	{
		lock ( m_instances )
		{
			if ( m_instances.ContainsKey( key ) == false )
			{
				return false;
			}

			m_instances.Remove( key );
			return true;
		}
	}

	public Device Get( IntPtr key )
	{
		lock ( m_instances )
		{
			if ( m_instances.ContainsKey( key ) == false )
			{
				return null;
			}

			Device return_value = m_instances[key];
			return return_value;
		}
	}

	public Device[] All
	{
		get
		{
			lock ( m_instances )
			{
				// The values are copied into a new array while the lock is held, so callers can
				// iterate the snapshot after release and later registrations won't change it.
				Dictionary<IntPtr, Device>.ValueCollection collection = m_instances.Values;
				Device[] result = new Device[collection.Count];
				int i = 0;
				foreach ( Device device in collection )
				{
					result[i] = device;
					i = i + 1;
				}
				return result;
			}
		}
	}
}
}
