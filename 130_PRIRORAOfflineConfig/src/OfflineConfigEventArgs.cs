/*
 * Event-argument and subscriber-record types passed between the service and the browser.
 * ConfigImportEventArgs keeps the given sequence reference as its ClientTypes.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.OfflineConfig
{
	public class ConfigImportEventArgs : EventArgs
	{
		public ConfigImportEventArgs( IEnumerable<ClientDataType> types )
		{
			ClientTypes = types;
		}

		public IEnumerable<ClientDataType> ClientTypes { get; private set; }
	}

	public class SubscriberEventArgs : EventArgs
	{
		public SubscriberEventArgs()
		{
		}

		/// <summary>
		/// Settable after construction; the parameterless constructor leaves it at its default
		/// value.
		/// </summary>
		public ClientDataType ClientType { get; set; }
	}

	public class SubscriberData
	{
		public SubscriberData(Guid id, ClientDataType dataType, OperationContext context)
		{
			Id = id;
			DataType = dataType;
			Context = context;
		}

		public Guid Id { get; private set; }
		public ClientDataType DataType { get; private set; }
		public OperationContext Context { get; private set; }
		/// <summary>
		/// Returns null when the subscriber has no operation context, and otherwise the context's
		/// channel.
		/// </summary>
		public IContextChannel Channel
		{
			get
			{
				if (Context == null)
				{
					return null;
				}
				return Context.Channel;
			}
		}

		public override string ToString()
		{
			return string.Format("Type {0} Id {1}", DataType, Id);
		}
	}
}
