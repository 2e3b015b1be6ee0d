/*
 * Caches a device's receive-side latency and frames-per-packet settings, which Refresh reads from
 * the native device handle, and completes pending performance and network-latency requests when
 * their native responses arrive. Getters return the cached values inside a Lock scope on m_lock.
 * Each response handler finds the matching request, removes it, refreshes the cache, then passes
 * the result to the request. Once Invalidate zeroes the handle, Refresh does nothing and the
 * getters keep returning the last values read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public unsafe class DeviceRxProperties
	{
		object m_lock = new object();
		IntPtr m_dapiResourceId;
		uint m_defaultLatency;
		uint m_maximumLatency;
		uint m_minimumLatency;
		uint m_defaultNetworkLatency;
		ushort m_preferredFramesPerPacket;
		ushort m_minimumFramesPerPacket;
		RequestCollection<PerformanceRequest> m_performanceRequests;
		RequestCollection<NetworkLatencyRequest> m_networkLatencyRequests;
		internal DeviceRxProperties(IntPtr deviceId)
		{
			m_dapiResourceId = deviceId;
			m_performanceRequests = new RequestCollection<PerformanceRequest>();
			m_networkLatencyRequests = new RequestCollection<NetworkLatencyRequest>();
			// Fills the cache at construction; if deviceId is IntPtr.Zero, every value stays 0
			// because Refresh returns early.
			this.Refresh();
		}
		public uint DefaultLatency
		{
			get
			{
				using (Lock lock2 = new Lock(m_lock))
				{
					return m_defaultLatency;
				}
			}
		}
		public uint MaximumLatency
		{
			get
			{
				using (Lock lock3 = new Lock(m_lock))
				{
					return m_maximumLatency;
				}
			}
		}
		public uint MinimumLatency
		{
			get
			{
				using (Lock lock4 = new Lock(m_lock))
				{
					return m_minimumLatency;
				}
			}
		}
		public uint DefaultNetworkLatency
		{
			get
			{
				using (Lock lock5 = new Lock(m_lock))
				{
					return m_defaultNetworkLatency;
				}
			}
		}
		public ushort PreferredFramesPerPacket
		{
			get
			{
				using (Lock lock6 = new Lock(m_lock))
				{
					return m_preferredFramesPerPacket;
				}
			}
		}
		public ushort MinFramesPerPacket
		{
			get
			{
				using (Lock lock7 = new Lock(m_lock))
				{
					return m_minimumFramesPerPacket;
				}
			}
		}
		internal void HandleSetPerformanceResponse(void* requestId, uint result)
		{
			using (Lock lock8 = new Lock(m_lock))
			{
				PerformanceRequest performanceRequest = m_performanceRequests.GetById(requestId);
				// A response whose id matches no pending request, such as one already handled, is
				// ignored and the cache is not refreshed.
				if (performanceRequest == null)
				{
					return;
				}
				m_performanceRequests.Remove(performanceRequest);
				// Refresh runs before ProcessResponse, so any code reached from the request's
				// callback reads freshly re-read device values.
				this.Refresh();
				performanceRequest.ProcessResponse((Result)result);
			}
		}
		internal void HandleSetNetworkLatencyResponse(void* requestId, uint result)
		{
			using (Lock lock10 = new Lock(m_lock))
			{
				NetworkLatencyRequest networkLatencyRequest = m_networkLatencyRequests.GetById(requestId);
				if (networkLatencyRequest == null)
				{
					return;
				}
				m_networkLatencyRequests.Remove(networkLatencyRequest);
				// Same order as the performance handler: remove, refresh, then complete the
				// request.
				this.Refresh();
				networkLatencyRequest.ProcessResponse((Result)result);
			}
		}
		internal bool Invalidated
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// IntPtr.Zero is the only invalid state, and Invalidate is the method here that
				// sets it.
				return m_dapiResourceId == IntPtr.Zero;
			}
		}
		internal void Invalidate()
		{
			using (Lock lock12 = new Lock(m_lock))
			{
				m_dapiResourceId = IntPtr.Zero;
			}
		}
		internal void Refresh()
		{
			using (Lock lock13 = new Lock(m_lock))
			{
				if (m_dapiResourceId == IntPtr.Zero)
				{
					return;
				}
				// All six values are re-read together inside the same Lock scope that the getters
				// use.
				dr_device* ptr = global::Module1.iz(m_dapiResourceId);
				m_defaultLatency = global::Module1.dr_device_get_rx_latency_us(ptr);
				m_maximumLatency = global::Module1.dr_device_get_rx_latency_max_us(ptr);
				m_minimumLatency = global::Module1.dr_device_get_rx_latency_min_us(ptr);
				m_defaultNetworkLatency = global::Module1.dr_device_get_rx_latency_network_us(ptr);
				m_preferredFramesPerPacket = global::Module1.dr_device_get_rx_fpp(ptr);
				m_minimumFramesPerPacket = global::Module1.dr_device_get_rx_fpp_min(ptr);
			}
		}
	}
}
