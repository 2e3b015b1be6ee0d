/*
 * Owns a native dapi object, held as an IntPtr, and deletes it on Dispose(true). Invalidate calls
 * dapi_delete and then zeroes the handle, so a later Dispose sees zero and does nothing. Id and
 * Dapi give other code in the assembly the raw handle, which is zero after cleanup.
 */
namespace DanteFacade
{
    using System;
    using System.Runtime.InteropServices;
    
    
    public partial class DapiEnvironment : IDisposable
    {
        private IntPtr m_id;

        private unsafe void Cleanup()
        {
            if ((this.m_id.ToPointer() != null))
            {
                this.Invalidate();
            }
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool Invalidate()
        {
            NativeDapi* pDapi;
            System.IntPtr nullId;
            pDapi = ((NativeDapi*)(this.m_id.ToPointer()));
            if ((pDapi == null))
            {
                return false;
            }
            Module1.dapi_delete(pDapi);
            nullId = new System.IntPtr(0);
			m_id = nullId;
            return true;
        }

		internal IntPtr Id
		{
			get
			{
				return this.m_id;
			}
		}

		internal unsafe NativeDapi* Dapi
		{
			get
			{
				return ((NativeDapi*)(this.m_id.ToPointer()));
			}
		}
		
		/// <summary>
		/// Frees the native object only when disposing is true; a false argument leaves the handle
		/// untouched.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
                Cleanup();
			}
		}
        
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
    }
}
