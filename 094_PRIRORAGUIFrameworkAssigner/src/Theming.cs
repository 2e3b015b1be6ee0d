using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Style keys are typed to TextBlock, ItemsControl or Rectangle so resource lookup can find
    /// them in the theme dictionary for that assembly. These fields are public and not readonly, so
    /// reassigning one would break every lookup that uses it.
    /// </summary>
    public static class Theming
    {
        /// <summary>
        /// Where the text is put
        /// </summary>
        public static ResourceKey ReassignRowTextBlockStyleKey = new ComponentResourceKey(typeof (TextBlock), "ReassignRowTextBlockStyle");

        /// <summary>
        /// Where the txt is put
        /// </summary>
        public static ResourceKey ReassignColumnTextBlockStyleKey = new ComponentResourceKey(typeof (TextBlock), "ReassignColumnTextBlockStyle");

        /// <summary>
        /// .. and where it creates the X := Y
        /// </summary>
        public static ResourceKey ReassignRowXPointStyleKey = new ComponentResourceKey(typeof (ItemsControl), "ReassignRowXPointStyle");

        /// <summary>
        /// Rows that we can assign to
        /// </summary>
        public static ResourceKey ReassignColumnBgndStyleKey = new ComponentResourceKey(typeof (ItemsControl), "ReassignColumnBgndStyle");

        /// <summary>
        /// a ROW (the one above which we are hovering going up and down)
        /// </summary>
        public static ResourceKey ReassignRowRectStyleKey = new ComponentResourceKey(typeof (Rectangle), "ReassignRowRectStyle");

        /// <summary>
        /// The listbox with the presets
        /// </summary>
        public static ResourceKey ReassignPresetsItemsStyleKey = new ComponentResourceKey(typeof (ItemsControl), "ReassignPresetsItemsStyle");
    }
}
