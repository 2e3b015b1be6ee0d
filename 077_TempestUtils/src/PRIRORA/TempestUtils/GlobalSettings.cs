namespace PRIRORA.TempestUtils
{
    /// <summary>
    /// The configurable properties of ProcessUtil, kept in ProcessUtil.cfg (XML) under the config
    /// folder. A missing file means these defaults: a process acts as its hardware says and talks to
    /// the DSP and its update files.
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>Off-console behaviour is replaced by console behaviour (development PCs).</summary>
        public bool PretendOnAConsole { get; set; }

        /// <summary>The DSP and card update/version files may be opened.</summary>
        public bool AccessUpdateFiles { get; set; } = true;

        /// <summary>The audio engine connects to the DSP.</summary>
        public bool ConnectToDsp { get; set; } = true;

        /// <summary>A DSP running other software than required is sent the required code.</summary>
        public bool DownloadDspCode { get; set; } = true;

        /// <summary>Windows are placed full screen on their assigned screens.</summary>
        public bool DisplayFullScreen { get; set; } = true;

        /// <summary>The display topology (clone/extend) may be changed.</summary>
        public bool EnableScreenMirroring { get; set; } = true;

        /// <summary>Controls handle WPF touch events themselves rather than the promoted mouse events.</summary>
        public bool ShouldHandleTouchEvents { get; set; }
    }
}
