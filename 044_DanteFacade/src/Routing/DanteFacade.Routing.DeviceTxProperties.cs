/*
 * Caches a device's transmit-side default latency, minimum latency and frames per packet, which
 * Refresh re-reads from the native device handle, and completes pending multicast performance
 * requests when their responses arrive. Getters read the cache inside a Lock on m_lock. After
 * Invalidate zeroes the handle, Refresh does nothing and the last values remain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public unsafe class DeviceTxProperties
	{
		object m_lock = new object();
		IntPtr m_dapiResourceId;
		uint m_defaultLatency;
		uint m_minimumLatency;
		ushort m_framesPerPacket;
		RequestCollection<PerformanceRequest> m_performanceRequests;
		internal DeviceTxProperties(IntPtr dapiResourceId)
		{
			m_dapiResourceId = dapiResourceId;
			m_performanceRequests = new RequestCollection<PerformanceRequest>();
			// This is the initial fill; a zero handle leaves all three values at 0.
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
		public uint MinimumLatency
		{
			get
			{
				using (Lock lock3 = new Lock(m_lock))
				{
					return m_minimumLatency;
				}
			}
		}
		public ushort FramesPerPacket
		{
			get
			{
				using (Lock lock4 = new Lock(m_lock))
				{
					return m_framesPerPacket;
				}
			}
		}
		internal void HandleSetMulticastPerformanceResponse(void* requestId, uint result)
		{
			using (Lock lock5 = new Lock(m_lock))
			{
				PerformanceRequest performanceRequest = m_performanceRequests.GetById(requestId);
				if (performanceRequest == null)
				{
					return;
				}
				m_performanceRequests.Remove(performanceRequest);
				// Unlike the receive side, the request is completed before Refresh, so its
				// callback still sees the values cached before this response.
				performanceRequest.ProcessResponse((Result)result);
				this.Refresh();
			}
		}
		internal bool Invalidated
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return m_dapiResourceId == IntPtr.Zero;
			}
		}
		internal void Invalidate()
		{
			using (Lock lock7 = new Lock(m_lock))
			{
				m_dapiResourceId = IntPtr.Zero;
			}
		}
		internal void Refresh()
		{
			using (Lock lock8 = new Lock(m_lock))
			{
				if (m_dapiResourceId == IntPtr.Zero)
				{
					return;
				}
				dr_device* ptr = global::Module1.iz(m_dapiResourceId);
				m_defaultLatency = global::Module1.dr_device_get_tx_latency_us(ptr);
				m_minimumLatency = global::Module1.dr_device_get_tx_latency_min_us(ptr);
				m_framesPerPacket = global::Module1.dr_device_get_tx_fpp(ptr);
			}
		}
	}
}
