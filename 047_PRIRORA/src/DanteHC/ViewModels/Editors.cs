/*
 * Two attribute types pass a name and a dotted path to AssignableControlAttribute, prefixing the
 * path with DanteHC.Device. or DanteHC.GpioInput.; given one argument, the name doubles as the
 * path suffix.
 */
using PRIRORA.UIFramework.Assigner.Annotations;


namespace DanteHC.ViewModels
{
internal class MethodQueuePaneEditor : AssignableControlAttribute
{
    public MethodQueuePaneEditor(string valuesDisposed, string currentPath)
        : base(valuesDisposed,$"DanteHC.Device.{currentPath}") {}
    /// <summary>
    /// For example, "Queue" passes "Queue" and "DanteHC.Device.Queue" to the base.
    /// </summary>
    public MethodQueuePaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed) { }
}

internal class MemoryScopePaneEditor : AssignableControlAttribute
{
    public MemoryScopePaneEditor(string valuesDisposed, string currentPath)
        : base(valuesDisposed,$"DanteHC.GpioInput.{currentPath}") {}
    public MemoryScopePaneEditor(string valuesDisposed) : this(valuesDisposed, valuesDisposed) { }

}
}
