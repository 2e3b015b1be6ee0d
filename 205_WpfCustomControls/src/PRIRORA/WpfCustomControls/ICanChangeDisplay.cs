using System;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A window that tells when the display it is on has changed (its resolution or settings).
    /// </summary>
    public interface ICanChangeDisplay
    {
        event EventHandler DisplayChanged;
    }
}
