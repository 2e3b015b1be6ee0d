using System.Windows;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// common.Client Theming Elements
    /// </summary>
    public static class Theming
    {
        /// <summary>
        /// Provides a resource key for the BackgroundControlStyle.
        /// </summary>
        public static ResourceKey BackgroundControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "BackgroundControlStyle");

        /// <summary>
        /// Provides a resource key for the ParagraphBackgroundControlStyle.
        /// </summary>
        public static ResourceKey ParagraphBackgroundControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "ParagraphBackgroundControlStyle");

        /// <summary>
        /// Provides a resource key for the NumericOnlyBackgroundControlStyle.
        /// </summary>
        public static ResourceKey NumericOnlyBackgroundControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "NumericOnlyBackgroundControlStyle");

        /// <summary>
        /// Provides a resource key for the BackspaceFigureControlStyle.
        /// </summary>
        public static ResourceKey BackspaceFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "BackspaceFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the DeleteFigureControlStyle.
        /// </summary>
        public static ResourceKey DeleteFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "DeleteFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the ReturnFigureControlStyle.
        /// </summary>
        public static ResourceKey ReturnFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "ReturnFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the UpFigureControlStyle.
        /// </summary>
        public static ResourceKey UpFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "UpFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the DownFigureControlStyle.
        /// </summary>
        public static ResourceKey DownFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "DownFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the LeftFigureControlStyle.
        /// </summary>
        public static ResourceKey LeftFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "LeftFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the RightFigureControlStyle.
        /// </summary>
        public static ResourceKey RightFigureControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "RightFigureControlStyle");

        /// <summary>
        /// Provides a resource key for the KeyboardTitleControlStyle.
        /// </summary>
        public static ResourceKey KeyboardTitleControlStyleKey = new ComponentResourceKey(typeof(KeyboardWindow), "KeyboardTitleControlStyle");
   }
}
