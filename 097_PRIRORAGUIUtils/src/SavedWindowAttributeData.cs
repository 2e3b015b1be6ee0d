namespace PRIRORA.GUIUtils
{
    using PRIRORA.TalbeVik;
    using PRIRORA.UtilsLib;
    using PRIRORA.Severity;

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;

    /// <summary>
    /// A class used to load and save application window attribute data (i.e. DockingPanes) on startup
    /// and shutdown.
    /// </summary>
    /// <remarks>
    /// It's only possible to create 1 instance of this class.
    /// </remarks>
    public class SavedWindowAttributeData
    {
        #region Private objects and variables
        /// <summary>
        /// Written into every saved file; a loaded version of 1 discards the saved style.
        /// </summary>
        private const int FileVersion = 2;

        private const double WindowWidth = 0.0;
        private const double WindowHeight = 0.0;
        private const WindowStyle FilterWindowStyle = System.Windows.WindowStyle.SingleBorderWindow;

        private readonly SeverityTraceSource m_trace;
        private readonly string m_fileName;

        private int m_fileVersion;

        private double m_defaultWidth;
        private double m_defaultHeight;

        private WindowState m_defaultWindowState;
        private WindowState m_windowState;
        private WindowStyle m_windowStyle;

        private double m_currentTop;
        private double m_currentLeft;
        private double m_currentWidth;
        private double m_currentHeight;

        #endregion


        /// <summary>
        /// Creates a new instance of this class, this class will overwrite any user saved 
        /// attributes.
        /// </summary>
        /// <param name="trace"> Provides the <see cref="SeverityTraceSource"/>
        /// this application should use for application-based tracing.</param>
        /// <param name="systemStartSequencerId"> The system id that this library file should be created 
        /// from and is used on the file name.</param>
        public SavedWindowAttributeData(SeverityTraceSource trace, string systemStartSequencerId)
        {
            // Only one instance may be created; a second construction fails the assertion.
            PriroraAssert.Assert(_theInstance == null, "SavedWindowAttributeData already created, only 1 can be created");

            m_trace = trace;
            // Each system id gets its own XML file in the configuration folder.
            m_fileName = Path.Combine(SystemFilePaths.ConfigFileDir, systemStartSequencerId + nameof(SavedWindowAttributeData) + ".xml");

            // The static instance is set only after the file name, so the accessor never returns a
            // half-built object.
            _theInstance = this;
        }


        #region Static Instance

        /// <summary>
        /// The Singleton instance of this class.
        /// </summary>
        private static SavedWindowAttributeData _theInstance = null;

        /// <summary>
        /// Gets the Singleton instance of this class.
        /// </summary>
        /// <remarks>
        /// Don't access this until the instance has been created by the constructor!
        /// </remarks>
        public static SavedWindowAttributeData TheSavedWindowAttributeData
        {
            get
            {
                // The instance is available only after the constructor has run.
                PriroraAssert.Assert(_theInstance != null, "It's only valid to call instance after it has been created.");
                return _theInstance;
            }
        }

        #endregion Static Instance


        /// <summary>
        /// Gets the window state
        /// </summary>
        public WindowState State => m_windowState;

        /// <summary>
        /// Gets the window style
        /// </summary>
        public WindowStyle Style => m_windowStyle;

        /// <summary>
        /// Gets the window top
        /// </summary>
        public double Top => m_currentTop;

        /// <summary>
        /// Gets the window left
        /// </summary>
        public double Left => m_currentLeft;

        /// <summary>
        /// Gets the window width
        /// </summary>
        public double Width => m_currentWidth;

        /// <summary>
        /// Gets the window height
        /// </summary>
        public double Height => m_currentHeight;


        /// <summary>
        /// Sets the default width and height for when the application is first started 
        /// and also the state, the default state isn't remembered
        /// </summary>
        /// <param name="defaultHeight">The panes natural height, which can be different per application</param>
        /// <param name="defaultWidth">The panes natural width, which can be different per application</param>
        /// <param name="defaultState">The default state isn't remembered, can be different per application</param>
        public void SetDefaults(double defaultHeight, double defaultWidth, WindowState defaultState)
        {
            m_defaultHeight = defaultHeight;
            m_defaultWidth = defaultWidth;
            // A minimized default becomes Normal so the application never starts minimized.
            m_defaultWindowState = defaultState == System.Windows.WindowState.Minimized ? System.Windows.WindowState.Normal : defaultState;
        }

        /// <summary>
        /// Populates the memento file if it exists.
        /// </summary>
        /// <returns>true if the dock data exists, ie this not the first run</returns>
        public bool LoadWindowAttributes()
        {
            // False both when the file is missing and when reading it fails.
            return LoadDataFromMemento() != null ? true : false;
        }


        /// <summary>
        /// Saves the window attributes with the supplied parameters if 
        /// the file version is not the same the old file will be over written.
        /// </summary>
        /// <param name="top">The top of the window.</param>
        /// <param name="left">The left of the window.</param>
        /// <param name="width">The width of the window.</param>
        /// <param name="height">The height of the window.</param>
        /// <param name="state">The current state of the window.</param>
        /// <param name="style">The current style of the window.</param>
        public void SaveWindowAttributes(double top, double left, double width, double height, WindowState state, WindowStyle style)
        {
            // A minimized state is saved as Normal so that a restore shows the window.
            if (state == WindowState.Minimized)
            {
                state = WindowState.Normal;
            }

            // Values equal to the last loaded or saved ones are not written again, which avoids
            // file writes on every call.
            if (m_currentTop.Equals(top) &&
                m_currentLeft.Equals(left) &&
                m_currentWidth.Equals(width) &&
                m_currentHeight.Equals(height) &&
                m_windowState.Equals(state) &&
                m_windowStyle.Equals(style))
            {
                return;
            }

            // A minimized window reports -32000 for top and left; saving that would place the
            // window off-screen on the next start.
            if (top <= -32000.0 && left <= -32000.0)
            {
                // This is a wedged window seen on minimising, the top and left will be -32000, 
                // obviously this isn't what we want on start up so revert back to the default top and left
                left = top = 0.0;
            }

            WindowAttributesMemento memento = new WindowAttributesMemento
            {
                FileVersion = SavedWindowAttributeData.FileVersion,
                Top = top,
                Left = left,
                Width = width,
                Height = height,
                State = state,
                Style = style
            };

            SaveDataToMemento(memento);
        }


        /// <summary>
        /// Sets the window attribute values to the defaults supplied to <see cref="SetDefaults"/>
        /// and saves them, useful at system restarting.
        /// </summary>
        public void ResetToDefaults()
        {
            // Always saves at the origin with a single-border style; the defaults come from
            // SetDefaults, so call that first.
            SaveWindowAttributes(0.0, 0.0, m_defaultWidth, m_defaultHeight, m_defaultWindowState, WindowStyle.SingleBorderWindow);
        }


        /// <summary>
        /// This method attempts to load the data from the memento file,
        /// if successful it assigns the window attribute data accordingly.
        /// </summary>
        /// <returns>The loaded memento, or null if the data couldn't be loaded.</returns>
        private WindowAttributesMemento LoadDataFromMemento()
        {
            try
            {
                WindowAttributesMemento memento = null;

                if (File.Exists(m_fileName))
                {
                    // Attempt to restore file
                    memento = WindowAttributesMemento.DeserializeViaXmlSerializer(m_fileName);

                    // If the file was opened, with no exceptions set the data
                    m_fileVersion = memento.FileVersion;
                    // Fields are assigned only after deserialization succeeds, so a corrupt file
                    // leaves the earlier values.
                    m_currentTop = memento.Top;
                    m_currentLeft = memento.Left;
                    m_currentWidth = memento.Width;
                    m_currentHeight = memento.Height;
                    m_windowState = memento.State;

                    // Ignore any saved styles from previous versions of the application
                    m_windowStyle = m_fileVersion == 1 ? WindowStyle.SingleBorderWindow : memento.Style;
                }
                else
                {
                    m_trace.TraceEvent(TraceEventType.Verbose, 0, "ConnectionNameMemento: the file path \"" + m_fileName + "\" was not found");
                }

                // Null when the file does not exist, so the caller treats this as a first run.
                return memento;
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, $"ConnectionNameMemento: failed to load from file {e}");
                return null;
            }
        }


        /// <summary>
        /// Saves the data to the disk and, if successful, assigns the
        /// window attribute data from the <paramref name="memento"/>.
        /// </summary>
        /// <param name="memento">The data to store.</param>
        private void SaveDataToMemento(WindowAttributesMemento memento)
        {
            try
            {
                WindowAttributesMemento.SerializeViaXmlSerializer(memento, m_fileName);

                // Fields are updated only after the write succeeds, so a failed save is retried on
                // the next call.
                m_fileVersion = memento.FileVersion;
                m_currentTop = memento.Top;
                m_currentLeft = memento.Left;
                m_currentWidth = memento.Width;
                m_currentHeight = memento.Height;
                m_windowState = memento.State;
                m_windowStyle = memento.Style;
            }
            catch (Exception e)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, $"ConnectionNameMemento: failed to save the file {e}");
            }
        }

        #region Class WindowAttributesMemento

        /// <summary>
        /// This class saves/loads current window attribute values to/from a file.
        /// </summary>
        public class WindowAttributesMemento : FileSerializableObject<SavedWindowAttributeData.WindowAttributesMemento>
        {
            /// <summary>
            /// Public read-write properties for the XML serializer; renaming one stops older files
            /// from loading that value.
            /// </summary>
            public int FileVersion { get; set; }
            public WindowStyle Style { get; set; }
            public WindowState State { get; set; }
            public double Top { get; set; }
            public double Left { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }
        }

        #endregion
    }
}
