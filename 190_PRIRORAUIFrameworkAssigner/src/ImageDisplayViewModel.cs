namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Diagnostics;
    using Severity;
    using NetworkTypes;

    /// <summary>
    /// Represents a view model for displaying images.
    /// </summary>
    public class ImageDisplayViewModel : UriStringViewModel
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("ImageDisplayViewModel");

        private readonly string eyeconixDirectory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageDisplayViewModel" /> class.
        /// </summary>
        /// <param name="standardImagePath">The image path.</param>
        /// <param name="eyeconixDirectory">The eyeconix directory.</param>
        public ImageDisplayViewModel(string standardImagePath, string eyeconixDirectory)
            : base(standardImagePath)
        {
            this.eyeconixDirectory = eyeconixDirectory;
        }

        /// <summary>
        /// Handles the display.
        /// </summary>
        /// <param name="e">The <see cref="PRIRORA.NetworkTypes.ValueEventArgs" /> instance containing the event data.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is TextValueEventArgs)
            {
                this.UriString = this.GetRelativeImagePath(((TextValueEventArgs)e).TxtValue);
            }
        }

        /// <summary>
        /// Updates the image.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        public void UpdateImage(string imagePath)
        {
            try
            {
                this.UpdateUri(imagePath);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the previous image stays on screen.
                Logger.TraceEvent(TraceEventType.Error, 1, "Error updating image : {0}", ex);
            }
        }

        private string GetRelativeImagePath(string fullPath)
        {
            string imagePath;
            if (string.IsNullOrEmpty(fullPath))
            {
                imagePath = string.Empty;
            }
            else
            {
                // The directory is wrapped in backslashes so it matches only a whole path segment;
                // a null directory gives "\\\\".
                var eyeconix = "\\" + this.eyeconixDirectory + "\\";
                
                var start = fullPath.LastIndexOf(eyeconix);
                if (start != -1)
                {
                    // The leading backslash of the match is kept: for "C:\a\icons\x.png" with
                    // directory "icons", the start is 4, the length is 7, and the result is
                    // "\x.png".
                    imagePath = fullPath.Substring(start + eyeconix.Length - 1);
                }
                else
                {
                    // If the directory is absent from the path, the full path is used unchanged.
                    imagePath = fullPath;
                }
            }                                

            return imagePath;
        }
    }
}
