/*
 * Wraps a native transmit channel handle. Name, formats and labels come from cached fields, while
 * mute, enabled, stale, id and owning device are queried from the handle on each call. Every
 * handle-reading accessor takes a Lock on m_lock and checks Invalidated first, returning false, 0
 * or IntPtr.Zero instead of touching the handle. Dispose(true) clears the handle through
 * ReleaseId. Diagnostic counters can be read and reset together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace DanteFacade.Routing
{
	public unsafe abstract partial class TxChannel : Channel, global::System.IDisposable
	{
		IntPtr m_id;
		TraceSource m_traceSource;
		ValueType m_formats;
		public static int MaxLabels = 256;
		string m_name;
		object m_lock = new object();
		uint m_markedChannelStaleCount;
		uint m_refreshPropertiesCount;
		uint m_foundStaleCount;
		protected Dictionary<int, string> m_labels;
		public override string Name
		{
			get
			{
				using (Lock lock2 = new Lock(m_lock))
				{
					return m_name;
				}
			}
		}
		public override ValueType Formats
		{
			get
			{
				using (Lock lock3 = new Lock(m_lock))
				{
					return m_formats;
				}
			}
		}
		public override bool MuteStatus
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				using (Lock lock4 = new Lock(m_lock))
				{
					if (this.Invalidated)
					{
						return false;
					}
					// Native flags are compared with 1, so only exactly 1 reads as true; 0 or any
					// other value gives false.
					return global::Module1.dr_txchannel_is_muted((dr_txchannel*)m_id.ToPointer()) == 1u;
				}
			}
		}
		public bool IsEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				using (Lock lock6 = new Lock(m_lock))
				{
					if (this.Invalidated)
					{
						return false;
					}
					return global::Module1.dr_txchannel_is_enabled((dr_txchannel*)m_id.ToPointer()) == 1u;
				}
			}
		}
		public Dictionary<int, string> Labels
		{
			get
			{
				using (Lock lock8 = new Lock(m_lock))
				{
					// Returns a copy, so callers can read or change it without affecting m_labels.
					return new Dictionary<int, string>(m_labels);
				}
			}
		}
		private void ReleaseId()
		{
			using (Lock lock9 = new Lock(m_lock))
			{
				m_id = IntPtr.Zero;
			}
		}
		public IntPtr GetHostDeviceHandle()
		{
			using (Lock lock10 = new Lock(m_lock))
			{
				if (this.Invalidated)
				{
					return IntPtr.Zero;
				}
				dr_txchannel* ptr = (dr_txchannel*)m_id.ToPointer();
				// Converts the native device pointer to an IntPtr for callers outside unsafe code.
				return new IntPtr((void*)global::Module1.dr_txchannel_get_device(ptr));
			}
		}
		EventHandler m_labelsChanged;
		public event global::System.EventHandler LabelsChanged
		{
			// Synchronized makes add and remove lock the instance, so concurrent subscriptions
			// cannot lose each other's Combine or Remove.
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				m_labelsChanged = (EventHandler)global::System.Delegate.Combine(m_labelsChanged, value);
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				m_labelsChanged = (EventHandler)global::System.Delegate.Remove(m_labelsChanged, value);
			}
		}
		[global::System.Runtime.CompilerServices.SpecialName]
		protected void raise_LabelsChanged(object value0, EventArgs value1)
		{
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a null invocation.
			EventHandler handler = m_labelsChanged;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}
		public uint MarkedStaleCount
		{
			get
			{
				return m_markedChannelStaleCount;
			}
		}
		public uint RefreshPropertiesCount
		{
			get
			{
				return m_refreshPropertiesCount;
			}
		}
		public uint FoundStaleCount
		{
			get
			{
				return m_foundStaleCount;
			}
		}
		public void ResetDiagnosticCounts()
		{
			m_foundStaleCount = 0u;
			m_refreshPropertiesCount = 0u;
			m_markedChannelStaleCount = 0u;
		}
		internal IntPtr GetId()
		{
			// Returns the raw handle with no lock or invalidation check; the value is IntPtr.Zero
			// after ReleaseId.
			return m_id;
		}
		internal override ushort DanteId
		{
			get
			{
				using (Lock lock12 = new Lock(m_lock))
				{
					if (this.Invalidated)
					{
						return 0;
					}
					return global::Module1.dr_txchannel_get_id((dr_txchannel*)m_id.ToPointer());
				}
			}
		}
		internal override bool IsStale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				using (Lock lock14 = new Lock(m_lock))
				{
					if (this.Invalidated)
					{
						return false;
					}
					return global::Module1.dr_txchannel_is_stale((dr_txchannel*)m_id.ToPointer()) == 1u;
				}
			}
		}
		public override void MarkChannelAsStale()
		{
			using (Lock lock16 = new Lock(m_lock))
			{
				if (this.Invalidated)
				{
					return;
				}
				// The counter rises only when the mark is sent to a valid handle, so calls on an
				// invalidated channel are not counted.
				m_markedChannelStaleCount += 1u;
				global::Module1.dr_txchannel_mark_stale((dr_txchannel*)m_id.ToPointer());
			}
		}
		protected TraceSource TraceSource
		{
			get
			{
				return m_traceSource;
			}
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Dispose(false) does nothing; only the explicit path clears the handle, and
				// ReleaseId only zeroes m_id.
				ReleaseId();
				return;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			// SuppressFinalize follows the managed cleanup so the runtime skips any finalizer for
			// this object.
			global::System.GC.SuppressFinalize(this);
		}
	}
}
