using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.SettingsViewer
{
    /// <summary>
    ///     The settings viewer for displaying the application network mode.
    /// </summary>
    public class AppNetworkModeSettingsViewer
    {
        /// <summary>
        /// Holds the most recently constructed instance. Each construction replaces it.
        /// </summary>
        private static AppNetworkModeSettingsViewer singleInstance;

        public AppNetworkModeSettingsViewer(AssignerFunctionLocation funcLocation)
        {
            var appNetworkModeFunctionId = new NetworkFunctionId("AppNetworkMode",
                AssignerRegularity.SystemStart, 0, 0, funcLocation);

            // This value is used until another one is received: the application controls the
            // network mode.
            var defaultAppNetworkModeValue = new AppNetworkModeValueEventArgs()
            {
                Mode = AppNetworkMode.AppControlled
            };

            AppModeData = new AppNetworkModeViewerControl(appNetworkModeFunctionId, defaultAppNetworkModeValue);

            singleInstance = this;
        }

        /// <summary>
        /// Null until the first instance has been constructed.
        /// </summary>
        public static AppNetworkModeSettingsViewer TheSettingsViewer
        {
            get { return singleInstance; }
        }

        public AppNetworkModeViewerControl AppModeData { get; }

        /// <summary>
        ///     A FunctionViewerControl proxy specifically for allowing the UV handle AppNetworkMode values.
        /// </summary>
        public class AppNetworkModeViewerControl : FunctionViewerControl
        {
            public AppNetworkModeViewerControl(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue = null)
                : base(assignerFunctionId, defaultValue)
            {
            }

            /// <summary>
            /// Null when no value is held or when the value is another event type.
            /// </summary>
            public AppNetworkModeValueEventArgs ModeDataValue => Value as AppNetworkModeValueEventArgs;
        }
    }
}
