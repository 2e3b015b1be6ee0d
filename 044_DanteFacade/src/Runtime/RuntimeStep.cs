namespace DanteFacade.Runtime
{
    public abstract partial class DanteRuntime
    {
        /// <summary>
        /// One step: the client's external requests are submitted, then the native runtime
        /// delivers its events, waiting briefly when the client has no work waiting.
        /// </summary>
        private unsafe uint RuntimeStep(dante_runtime* runtime)
        {
            ulong preSubmitTickCount = Win32.GetTickCount64();
            RuntimeSubmitExternalRequests(MaxDanteTimeoutMs);
            ulong submitDurationMs = Win32.GetTickCount64() - preSubmitTickCount;
            m_submitDurationStats.AddReading(submitDurationMs);
            if (submitDurationMs > MaxDanteTimeoutMs)
            {
                m_submitOverrunStats.AddReading(submitDurationMs - MaxDanteTimeoutMs);
            }

            uint timeoutMs = RuntimeWorkIsAvailable() ? MinDanteTimeoutMs : MaxDanteTimeoutMs;
            ulong preProcessTickCount = Win32.GetTickCount64();
            uint result = Module1.dante_runtime_process_with_timeout(runtime, timeoutMs);
            CheckProcessPunctuality(preProcessTickCount);
            return result;
        }
    }
}
