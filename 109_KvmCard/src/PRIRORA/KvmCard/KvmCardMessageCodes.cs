using PRIRORA.ValdaRio;

namespace PRIRORA.KvmCard
{
    /// <summary>
    /// Codes of the messages PhysicalKvmCard sends to the KVM card. The card speaks the PRIRORA USB
    /// device protocol, so the codes it shares with the tiles are ValdaRio's MessageCodes. The
    /// card's own codes (software version, KVM, GPIO, display position and LED) are in no table in
    /// the tree; they take a free block after the shared codes (which end at 108). A request and
    /// its reply share one code, as SendMessageWaitForReply matches replies by code.
    /// </summary>
    internal enum TxMessageCode : byte
    {
        GetBossId = MessageCodes.USB_GET_IS_TILE,
        GetHwId = MessageCodes.USB_GET_TILE_ID,
        StartFirmwareDownload = MessageCodes.USB_START_DOWNLOAD_CMD,
        FirmwareBlock = MessageCodes.USB_SEND_BLOCK_CMD,
        EndFirmwareDownload = MessageCodes.USB_SAVE_DOWNLOAD_CMD,
        Reboot = MessageCodes.USB_RELOAD_FPGA,
        GetSwVersion = 120,
        GetKvmStates = 121,
        GetGpiStates = 122,
        GetDisplayPos = 123,
        SetKvmFunction = 124,
        SetGpo = 125,
        // USB_PROG_EMU_CMD (KvmCardManager's SendProgEmuCmd command).
        SetAltOut = 126,
        SetDisplayLedMode = 127,
    }

    /// <summary>Codes of the messages the KVM card sends back (see <see cref="TxMessageCode"/>).</summary>
    internal enum RxMessageCode : byte
    {
        HwIdStatus = TxMessageCode.GetHwId,
        Error = MessageCodes.USB_PRINT_ERROR_CODE,
        FirmwareUpdateModeExited = MessageCodes.USB_INIT_TILE,
        ChangeConnection = MessageCodes.USB_RECONNECT_REQUIRED,
        MainProgramFail = MessageCodes.USB_PROGRAM_ERROR,
        MainProgramComplete = MessageCodes.USB_PROGRAM_DONE,
        SwVersion = TxMessageCode.GetSwVersion,
        KvmStatus = TxMessageCode.GetKvmStates,
        GpioStatus = TxMessageCode.GetGpiStates,
        DisplayPos = TxMessageCode.GetDisplayPos,
    }
}
