/*
 * Holds the base state for asynchronous requests: construction time, submission time, result,
 * response count and a native id while one is outstanding. InitialiseTimestamp marks submission
 * and starts Age. ProcessResponse records the result, sets the response flag, counts the response
 * and clears the id. RequestWithCallback adds a typed callback that runs after that bookkeeping
 * and receives the request itself. ResetForResubmission clears the result, submission time and
 * response flag but keeps ResponseCount.
 */
namespace DanteFacade
{
    using System;
    using System.Runtime.InteropServices;
    
    
    public partial class Request
    {
        
        /// <summary>
        /// Timestamps are GetTickCount64 milliseconds, and 0 means not yet submitted.
        /// </summary>
        private ulong m_constructionTimestamp;
        
        private Result m_result;
        
        private ulong m_submissionTimestamp;
        
        private bool m_receivedResponse;
        
        private uint m_responseCount;
        
        /// <summary>
        /// Native request id, null when no request is outstanding; ProcessResponse clears it.
        /// </summary>
        private unsafe void* m_id;

        private Action m_reSubmissionCallback;
        
        public unsafe Request()
        {
            this.m_constructionTimestamp = Win32.GetTickCount64();
            this.m_result = Result.AUD_SUCCESS;
            this.m_submissionTimestamp = 0;
            this.m_receivedResponse = false;
            this.m_responseCount = 0;
            this.m_id = null;
        }
        
        /// <summary>
        /// Returns 0 before submission. For example, submitted at tick 10000 and read at tick
        /// 12500, it returns 2500.
        /// </summary>
        public ulong Age
        {
            get
            {
                if ((this.m_submissionTimestamp == 0))
                {
                    return 0;
                }
                return (Win32.GetTickCount64() - m_submissionTimestamp);
            }
        }
        
        public Result Result
        {
            get
            {
                return this.m_result;
            }
        }
        
        public string ResultString
        {
            get
            {
                Result result = this.m_result;
                return Module1.ResultToString(result);
            }
        }
        
        public bool ReceivedResponse
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_receivedResponse;
            }
        }
        
        public uint ResponseCount
        {
            get
            {
                return this.m_responseCount;
            }
        }
        
        public Action ReSubmissionCallback
        {
            get
            {
                return this.m_reSubmissionCallback;
            }
            
            set
            {
                this.m_reSubmissionCallback = value;
            }
        }
        
        public void ResetForResubmission()
        {
            this.m_result = Result.AUD_SUCCESS;
            this.m_submissionTimestamp = 0;
            this.m_receivedResponse = false;
        }
        
        internal ulong Timestamp
        {
            get
            {
                return this.m_submissionTimestamp;
            }
        }
        
        internal ulong ConstructionTimestamp
        {
            get
            {
                return this.m_constructionTimestamp;
            }
        }
        
        internal unsafe void* Id
        {
            get
            {
                return this.m_id;
            }
            set
            {
                this.m_id = value;
            }
        }
        
        internal void InitialiseTimestamp()
        {
            this.m_submissionTimestamp = Win32.GetTickCount64();
        }
        
        
		internal virtual unsafe void ProcessResponse(Result result)
		{
			m_result = result;
			m_receivedResponse = true;
			m_responseCount++;
			m_id = null;
		}
        
        /// <summary>
        /// The numeric error is cast directly to Result, then handled like any other response.
        /// </summary>
        internal void ProcessResponse(uint error)
        {
            this.ProcessResponse(((Result)(error)));
        }
    }
    
    public class RequestWithCallback<TCallbackType> : Request
    {
        public Action<TCallbackType> Callback { get; set; }
        internal override void ProcessResponse(Result result)
        {
            base.ProcessResponse(result);
            if (Callback != null)
            {
                // The cast through object succeeds when this request is a TCallbackType.
                // BlankRequest, for example, passes itself as a Request.
                Callback((TCallbackType)(object)this);
            }
        }
    }

    public class BlankRequest : RequestWithCallback<Request>
    {
    }
}
