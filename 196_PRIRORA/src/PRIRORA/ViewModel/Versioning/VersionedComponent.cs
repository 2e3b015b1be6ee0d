/*
 * Enumerates software and firmware components as enum members, covering the Windows Embedded host,
 * control software, main and backup DSP software, numbered external and internal cards, D124 and
 * Brooklyn parts, remote IO, sync, tile, KVM and meter bridge items.
 */
namespace PRIRORA.ViewModel.Versioning
{
    /// <summary>
    /// No member has an explicit value, so each takes its position counted from zero:
    /// WindowsEmbedded is 0 and BackupDspBrooklynSoftware, the 42nd member, is 41. Inserting or
    /// reordering members renumbers every member after that point, so anything holding these as
    /// numbers would then map to different members.
    /// </summary>
    public enum VersionedComponent
    {
        WindowsEmbedded,
        ControlSoftware,
        MainDspSoftware,
        MainDsp020CardFirmware,
        InternalA,
        InternalB,
        External051Card1Firmware,
        External051Card2Firmware,
        External051Card3Firmware,
        External051Card4Firmware,
        RemoteIO,
        SyncCardFirmware,
        TileFirmware,
        Internal051Card1Firmware,
        Internal051Card2Firmware,            
        BackupDspSoftware,
        BackupDsp020CardFirmware,
        KvmCardFirmware,
        MainDsp120CardFirmware,
        BackupDsp120CardFirmware,
        External151Card1Firmware,
        External151Card2Firmware,
        External151Card3Firmware,
        External151Card4Firmware,
        External151Card5Firmware,
        External151Card6Firmware,
        MeterBridgeSoftware,
        MainDspD124Card1Firmware,
        MainDspD124Card2Firmware,
        MainDspD124Card3Firmware,
        MainDspD124Card4Firmware,
        MainDspD124Card5Firmware,
        MainDspD124Card6Firmware,      
        BackupDspD124Card1Firmware,
        BackupDspD124Card2Firmware,
        BackupDspD124Card3Firmware,
        BackupDspD124Card4Firmware,
        BackupDspD124Card5Firmware,
        BackupDspD124Card6Firmware,
        SyncCardCoreFirmware,
        MainDspBrooklynSoftware,
        BackupDspBrooklynSoftware
    }
}
