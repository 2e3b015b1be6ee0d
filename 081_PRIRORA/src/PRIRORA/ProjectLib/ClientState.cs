namespace PRIRORA.ProjectLib
{
    /// <summary>Whether a project client is ready to have its items loaded and saved.</summary>
    public enum ClientState
    {
        Pending,
        Ready,
    }
}
