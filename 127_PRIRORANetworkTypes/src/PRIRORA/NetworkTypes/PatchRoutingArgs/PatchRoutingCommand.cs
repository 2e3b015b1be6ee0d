namespace PRIRORA.NetworkTypes.PatchRoutingArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PatchRoutingCommand
    {
        // Members are added by the parts that name them.
        // The patch routing screen's load, save as and save (140); 133's patch file browser function names
        // the same commands Import, ExportAs and Export.
        OpenFile,
        SaveAs,
        Save,
        // 133's patch file browser function also reads a save-all command (it only refreshes the browser).
        SaveAll,
    }
}
