namespace WelveZo.Device
{
    using System.Diagnostics;

    /// <summary>
    /// Contract for components that carry their own trace source.
    /// </summary>
    interface DirectoryEventArgsPaneEditor
    {
        TraceSource ClearReference { get; }

        string EnableContext { get; }

        bool CopyEditor { get; }
    }
}
