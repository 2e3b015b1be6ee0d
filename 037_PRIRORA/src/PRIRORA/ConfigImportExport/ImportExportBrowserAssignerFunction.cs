namespace PRIRORA.ConfigImportExport
{
    using System;
    using ModalDialogLib;
    using NetworkTypes;
    using AssignerLib;
    using TalbeVik.Platform.FileSystem;
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;


    /// <summary>
    /// Assigner function exposing the import/export browser to displays and routing their input to
    /// the command handler.
    /// </summary>
    public class ImportExportBrowserAssignerFunction : AssignerFunction, IFileBrowserDisplayHandler
    {
        /// <summary>
        /// The browser-specific state.
        /// </summary>
        private readonly ImportExportBrowserCommandHandler commandHandler;

        /// <summary>
        /// Launcher for blocking dialogs.
        /// </summary>
        private readonly BlockingDialogLauncher _blockingDialog = new BlockingDialogLauncher();

        /// <summary>
        /// File browser function for use in the Features module
        /// </summary>
        /// <param name="name"> The name of the function.
        /// </param>
        /// <param name="regularity">We don't care for global functions.
        /// </param>
        /// <param name="regular">regular type
        /// </param>
        /// <param name="index">index
        /// </param>
        /// <param name="displayAs">enum for type, in this case "Button_File_Tree_SiSy"
        /// </param>
        /// <param name="initialValue">File to start with, could be empty string
        /// </param>
        /// <param name="inputValid">format valid
        /// </param>
        /// <param name="outputValid">format valid
        /// </param>
        /// <param name="displayUnits">We shouldn't see this in the UI.
        /// </param>
        /// <param name="baseColour">colour for the button
        /// </param>
        /// <param name="addFunction">should ALWAYS be true
        /// </param>
        public ImportExportBrowserAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                     DisplayAs displayAs, ValueEventArgs initialValue = null,
                                     InputValidity inputValid = InputValidity.Everything,
                                     OutputValidity outputValid = OutputValidity.Everything,
                                     DisplayUnits displayUnits = DisplayUnits.Raw,
                                     LedColourType baseColour = LedColourType.PriroraRed_KeyBoardEtc, bool addFunction = true)
            : base(name, regularity, regular, index, displayAs, initialValue, inputValid, outputValid, displayUnits, baseColour, addFunction)
        {
            // Passing true asks the base handler to send to both left and right.
            commandHandler = new ImportExportBrowserCommandHandler(this, new NameCreator(), true);
            // The folder is created before the first refresh so the browser has a root to list.
            BrowserCommandHandler.InitPaths();
            // Sends an initial listing so displays have content before any input.
            BrowserCommandHandler.UpdateBrowser();
        }

        public ImportExportBrowserCommandHandler BrowserCommandHandler
        {
            get { return commandHandler; }
        }

        /// <summary>
        /// Pass to the file browser.
        /// </summary>
        /// <param name="e">
        /// The event args passed from the browser.
        /// </param>
        protected override void Input(ValueEventArgs e)
        {
            // Every input, including export requests, goes through the command handler.
            BrowserCommandHandler.InputFromDisplay(e);
        }

        /// <summary>
        /// Sends the specified browse data to LCD display
        /// Ideally would use the Xml stuff, but when I tried it, could only send to IP. There is an interface
        /// for XmlSender that could probably help, but there is little documentation.
        /// Would really like to use TouchControlPanel.SendXmlWrapper....
        /// </summary>
        public void SendBrowseData(ValueEventArgs guiData)
        {
            // Goes to all displays of this function, not a single target.
            SendToDisplays(guiData);
        }

        /// <summary>
        /// Report an error.
        /// Not using status messages because they don't allow direct control of the message duration.
        /// </summary>
        public void ReportError(string errorStr)
        {
            // Sent as an error message so a long display duration can be used.
            AllSendMessage(new ErrorMsgEventArgs(errorStr, MsgAssignerArgs.StatusMessageDuration.Long));
        }

        /// <summary>
        /// Builds browser display names: directories keep their raw name, files use the name from
        /// their metadata.
        /// </summary>
        public class NameCreator : DisplayNameCreator
        {
            public NameCreator()
            {
            }

            /// <summary>
            /// Sets the displayable name on the item
            /// based on its name and extension.
            /// </summary>
            public override void MakeDisplayName(DirItem di)
            {
                // LastIndexOf returns -1 for a name with no dot.
                SetNameAndExtension(di, di.ItemName.LastIndexOf('.'));
                // Relies on file items having metadata set; a null ItemMetaData would throw here.
                di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
            }
        }
    }
}
