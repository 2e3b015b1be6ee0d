using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using UIFramework.Assigner;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Provides an update system for registered <see cref="Updater"/> components.
    /// </summary>
    /// <remarks>
    ///     <see cref="UpdateViewModel"/> is intended to accommodate multiple <see cref="Updater"/> types. Within the
    ///     constructor, each registered <see cref="Updater"/> is wired up to report progress to this instance so that the
    ///     update state can be observed.
    /// </remarks>
    public sealed class UpdateViewModel : ContainerViewModel, IHandlesProgress
    {
        private VersionDataTable versionDataTable;
        private UpdateProgress progressState;
        private bool closeEnabled;
        private Guid? progressDialogId;
        private readonly ModalDialogManager dialogManager;
        private readonly object progressLock = new object();
        private readonly object dialogLock = new object();
        private readonly List<Updater> updaters = new List<Updater>();
        private static readonly SeverityTraceSource trace = new GuiSeverityTraceSource("UpdateViewModel");

        /// <summary>
        ///     Initialize a new instance.
        /// </summary>
        /// <param name="updaters">
        ///     An array of <see cref="Updater"/> objects for which status should be reported and that define update behavior
        ///     specific to the type. All array elements must be instances of types derived from <see cref="Updater"/>, there must
        ///     be at least one element in the array, and there must not be duplicate versioned component types represented in the
        ///     array.
        /// </param>
        public UpdateViewModel( params Updater[] updaters )
        {
            // In the designer the instance stays empty, with no updaters and no dialog manager, so
            // its other members cannot run there.
            if (ProcessUtil.IsInDesignMode)
            {
                return;
            }

            foreach (Updater v in updaters)
            {
                // Progress handler is set before registration so every updater reports to this
                // instance from the start.
                v.ProgressHandler = this;
            }

            RegisterUpdaters(updaters);
            dialogManager = Singleton<ModalDialog>.Instance.DialogManager;
        }

        private void RegisterUpdaters(IEnumerable<Updater> newUpdaters)
        {
            PriroraAssert.Assert(newUpdaters != null,
                             "updaters is null");

            PriroraAssert.Assert(PriroraAssert.ForAll(newUpdaters,
                                              updater => updater != null),
                             "null updater registered");

            updaters.AddRange(newUpdaters);

            // Iterates the whole list, so calling this twice would subscribe earlier updaters a
            // second time.
            foreach (Updater v in updaters)
            {
                v.CachedVersionsChanged += OnCachedVersionsChanged;
            }
        }

        /// <summary>
        ///     Get the bound version information.
        /// </summary>
        public VersionDataTable VersionDataTable
        {
            get
            {
                return versionDataTable;
            }

            private set
            {
                versionDataTable = value;
                OnPropertyChanged(nameof(VersionDataTable));
            }
        }

        /// <summary>
        ///     Load in the <see cref="Updater"/> instances.
        /// </summary>
        public override void Load()
        {
            base.Load();

            foreach (Updater v in updaters)
            {
                v.LoadControls();
            }

            RefreshVersionTable();
        }

        /// <summary>
        ///     Gets a value indicating whether the button that closes the view is enabled.
        /// </summary>
        public bool CloseEnabled
        {
            get
            {
                return closeEnabled;
            }
            private set
            {
                if (closeEnabled == value)
                {
                    return;
                }

                closeEnabled = value;
                OnPropertyChanged(nameof(CloseEnabled));
            }
        }

        /// <summary>
        ///     Reify update progress in the <see cref="UpdateViewModel"/> instance.
        /// </summary>
        /// <param name="args">
        ///     A <see cref="NetworkTypes.ProgressPopupValueEventArgs"/> that contains the update progress event data.
        /// </param>
        public void HandleProgress(ProgressPopupValueEventArgs args)
        {
            UpdateUI(() =>
                     {
                         // Compared before the snapshot is replaced, so the dialog opens or closes
                         // only on a transition of the in-progress flag.
                         bool updateStateChanged = progressState.UpdateInProgress != args.UpdateInProgress;
                         progressState = new UpdateProgress(args.UpdateInProgress, args.PercentageProgress, args.Message);

                         if (updateStateChanged)
                         {
                             ShowOrHideUpdateDialog();
                         }

                         // Runs after the dialog is shown, so the first event of an update already
                         // reports its percentage to the new dialog.
                         UpdateProgressDialog(progressState.ProgressPercentage);
                         CloseEnabled = !args.UpdateInProgress;
                     },
                     false);
        }

        public bool DoUpdate(int rowIndex)
        {
            // Only one update at a time; a request made while one runs is refused with false
            // rather than queued.
            if (progressState.UpdateInProgress)
            {
                return false;
            }

            // Throws ArgumentOutOfRangeException for an index outside the current table rows.
            VersionedComponentSpecifier specifier = versionDataTable.GetSpecifier(rowIndex);
            Type componentType = VersionDataTable.GetComponentType(specifier);
            // The first updater mapped to the row's component type wins, which is why the types
            // must not repeat.
            Updater updaterWithDataType = updaters.FirstOrDefault(updater => updater.VersionedComponentType == componentType);

            if (updaterWithDataType == null)
            {
                return false;
            }

            updaterWithDataType.DoUpdate(specifier);

            return true;
        }

        private void ShowOrHideUpdateDialog()
        {
            lock (dialogLock)
            {
                UpdateProgress state = progressState;

                if (state.UpdateInProgress)
                {
                    // A dialog still open from an earlier start is hidden first, so only one
                    // progress dialog exists at a time.
                    if (progressDialogId.HasValue)
                    {
                        dialogManager.HideDialog(progressDialogId.Value);
                    }

                    trace.TraceEvent(TraceEventType.Information,
                                     0,
                                     "Firmware update started.");

                    progressDialogId = dialogManager.ShowDialog(new RequestData(DialogType.Alert, "Update In Progress", state.Message, NetworkDisplayScope.This, RequestData.AllAppComponents()));

                    return;
                }

                if (progressDialogId.HasValue)
                {
                    trace.TraceEvent(TraceEventType.Information,
                                     0,
                                     "Firmware update finished.");

                    dialogManager.HideDialog(progressDialogId.Value);

                    // On finish the progress alert is replaced by an OK confirmation that shows
                    // the final message.
                    dialogManager.ShowDialog(new RequestData(DialogType.Confirmation, string.Empty, state.Message, NetworkDisplayScope.This, RequestData.AllAppComponents())
                                             {
                                                 ButtonType = UserPromptButtonType.OK,
                                             });

                    progressDialogId = null;
                }
            }
        }

        private void UpdateProgressDialog(int progressPercentage)
        {
            lock (progressLock)
            {
                if (progressDialogId.HasValue)
                {
                    trace.TraceEvent(TraceEventType.Information,
                                     0,
                                     "Firmware update in progress.");

                    // Converts a percentage to a fraction, e.g. 45 becomes 0.45.
                    float percentage = progressPercentage / 100f;
                    dialogManager.UpdateDialog(progressDialogId.Value, percentage, progressState.Message);
                }
            }
        }

        private void RefreshVersionTable()
        {
            // A new table is built each time and swapped in whole, so bindings see a single
            // property change, not row edits.
            VersionDataTable table = new VersionDataTable();

            foreach (Updater v in updaters)
            {
                v.AddVersionsToTable(table);
            }

            UpdateUI(() => VersionDataTable = table,
                     false);
        }

        private void OnCachedVersionsChanged(object sender, EventArgs e)
        {
            RefreshVersionTable();
        }
    }
}
