/*
 * Builds the config import/export file browser and keeps its banned paths in step with the current
 * show file path. The constructor creates the browser assigner function; its command handler then
 * receives each text value that the "CurrentShowfilePath" function reports through an automatic
 * control.
 */
namespace PRIRORA.ConfigImportExport
{
    using Options;
    using AssignerLib;
    using ConfigImportExport;
    using NetworkTypes;
    using TalbeVik.Platform.FileSystem;
    using UtilsLib;
    using TempestUtils;

    public class ConfigImportExportInit
    {
        /// <summary>
        /// The Assigner node for browser activity
        /// </summary>
        private ImportExportBrowserAssignerFunction browserFunction;

        public ConfigImportExportInit()
        {
            // The order matters: the browser function must exist before the show-file-path control
            // is bound, because the change handler dereferences browserFunction.
            CreateBrowserFunction();
            AssignShowFilePathControl();
        } /* ConfigImportExportInit */

        private void CreateBrowserFunction()
        {
            browserFunction = new ImportExportBrowserAssignerFunction(
                "ImportExportFileBrowserFunction",
                AssignerRegularity.Glo,
                regular: 0,
                index: 0,
                displayAs: DisplayAs.Button_File_Tree_SiSy,
                initialValue: null,
                inputValid: InputValidity.Everything,
                outputValid: OutputValidity.Everything,
                displayUnits: DisplayUnits.Raw,
                baseColour: LedColourType.PriroraRed_KeyBoardEtc,
                addFunction: true);
        }

        private void AssignShowFilePathControl()
        {
            var assigner = new AutoEventAssignerControl("Automatic", AssignerRegularity.AUX_STIP_GLOBAL_NODE, 0, 0);
            assigner.DisplayChanged += HandleShowFilePathChanged;
            // Binds the control locally to the "CurrentShowfilePath" function, so each display
            // change of that function raises HandleShowFilePathChanged.
            Assigner.TheAssigner.AssignById(assigner, new FunctionId("CurrentShowfilePath", AssignerRegularity.Regular, 0, 0), AssignerFunctionLocation.Local);
        }

        private void HandleShowFilePathChanged(object sender, ValueEventArgs urlInitialized)
        {
            var tev = urlInitialized as TextValueEventArgs;
            // Value changes that are not text are ignored.
            if (tev == null)
                return;

            browserFunction.BrowserCommandHandler.UpdateBannedPaths(tev.TxtValue);
        } /* HandleShowFilePathChanged */
    }
}
