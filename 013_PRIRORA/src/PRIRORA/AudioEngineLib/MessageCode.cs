namespace PRIRORA.AudioEngineLib
{
    /// <summary>
    /// Codes of DSP engine messages the handlers name: the firmware alert log requests (14, 15, as the
    /// DSP log reader's other version sends them), the HC port setup push (messaging class 88, as the
    /// HC status handler's other version registers it) and the Dante, Blacklight and port mode
    /// settings.
    /// </summary>
    public enum MessageCode
    {
        GetFwAlertLogBlock = 14,
        FwAlertLogReportComplete = 15,
        HcPortSetup = 88,
        DanteHcSyncSource = 91,
        SetSrcFuncSpecific = 92,
        CtrlOverBlacklight = 93,
        PortTypeSetting = 94,
        ReportOcpPortsAoIPLockStatus = 95
    }
}
