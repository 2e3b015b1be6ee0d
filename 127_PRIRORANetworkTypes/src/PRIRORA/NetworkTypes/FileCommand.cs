namespace PRIRORA.NetworkTypes
{
    /// <summary>A file browser command, carried in FileCmdAssignerArgs; declared here because part 122 names it.</summary>
    public enum FileCommand
    {
        // Members are added by the parts that name them.
        CutViaCopy,
        PasteViaCopy,
        ChangeDir,
        ChangeDisk,
        ExitDir,
        NavigateSysTemplates,
        NavigateUserTemplates,
        NavigateUserData,
        Delete,
        Copy,
        Move,
        NewFolder,
        Rename,
        SetAttributes,
        // Other names the file browser view model (190) gives the same commands.
        SetCurrentDirectoryPath = ChangeDir,
        SelectDrive = ChangeDisk,
        MakeDirectory = NewFolder,
        SetSystemTemplatesMode = NavigateSysTemplates,
        SetUserTemplatesMode = NavigateUserTemplates,
        SetNormalMode = NavigateUserData,
        // The show files page (196) locates the current show with it: it leaves to the show's folder and
        // highlights the show.
        RenameFile = ExitDir,
    }
}
