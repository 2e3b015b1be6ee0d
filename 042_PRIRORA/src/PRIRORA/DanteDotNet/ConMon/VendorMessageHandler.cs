/*
 * Lets vendor-specific code receive ConMon control and monitoring messages. Each
 * VendorMessageHandler subclass reports a VendorId and implements both handling methods. One
 * lazily created collection maps each VendorId to a single handler, and GetHandler returns null
 * for an id with none registered.
 */
using System;
using System.Collections.Generic;

using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
	public abstract class VendorMessageHandler
	{
		public abstract VendorId VendorId { get; }

		protected internal abstract void HandleControlMessage(RxMessage message);

		protected internal abstract void HandleMonitoringMessage(RxMessage message, ChannelType channel, ChannelDirection direction);
	}

	public class VendorMessageHandlerCollection
	{
		private static readonly Lazy<VendorMessageHandlerCollection> instance = new Lazy<VendorMessageHandlerCollection>(() => new VendorMessageHandlerCollection());

		private readonly Dictionary<VendorId, VendorMessageHandler> vendorMessageHandlerMap;

		private VendorMessageHandlerCollection()
		{
			vendorMessageHandlerMap = new Dictionary<VendorId, VendorMessageHandler>();
		}

		public static VendorMessageHandlerCollection Instance
		{
			get { return instance.Value; }
		}

		/// <summary>
		/// Ignores null, and keeps the first handler registered for a VendorId; later handlers with
		/// the same id are dropped without any error.
		/// </summary>
		public void RegisterVendorMessageHandler(VendorMessageHandler vendorMessageHandler)
		{
			if (vendorMessageHandler != null && !vendorMessageHandlerMap.ContainsKey(vendorMessageHandler.VendorId))
			{
				vendorMessageHandlerMap.Add(vendorMessageHandler.VendorId, vendorMessageHandler);
			}
		}

		public VendorMessageHandler GetHandler(VendorId vendorId)
		{
			if (!vendorMessageHandlerMap.TryGetValue(vendorId, out var handler))
			{
				return null;
			}
			else
			{
				return handler;
			}
		}
	}
}
