using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A tile showing one item of a list that the user picks by pressing it and drags with <see cref="PriroraDragDrop"/>
    /// (150's layer and bank tiles): a <see cref="ContentControl"/> that the menus' styles target by type.
    /// </summary>
    public class SelectionContentControl : ContentControl
    {
    }
}
