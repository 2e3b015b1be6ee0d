/*
 * Hosts the broadcast setup menu window and routes overview-screen LED switches to screen
 * selection. Once the DataContext is a Root, the four Select* LED view models each report to one
 * handler. That handler passes a fixed ScreenViewMenuRootItem to
 * SetDefaultExternalScreenSelection, which notifies the application view controller.
 * DeselectedOrMoved is raised when the screen ID changes on a console and when the parent app is
 * deselected.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkUtils;
using System;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.BroadcastSetupMenu.Data;
using PRIRORA.GUIFramework.ModalDialog;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AccessControl;

namespace PRIRORA.BroadcastSetupMenu
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class MainWindow : ApplicationViewMainWindow, IPopoutWindowParent
    {
        #region Constructors

        public MainWindow(string systemStartSequencerId)
            : base("BroadcastSetupMenu", systemStartSequencerId)
        {
            InitializeComponent();

            // The LED subscriptions wait for this event because the Root view model is not yet
            // available when the constructor runs.
            DataContextChanged += MainWindow_DataContextChanged;

            ScreenIDChanged += OnScreenIdChanged;
        }

        private void OnScreenIdChanged(object sender, EventArgs eventArgs)
        {
            // Off a console, a screen ID change raises no DeselectedOrMoved.
            if (ProcessUtil.IsOnAConsole)
            {
                DeselectedOrMoved?.Invoke(this, EventArgs.Empty);
            }
        }

        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-Root DataContext adds no handlers.
            if (!(DataContext is Root root))
                return;
            root.Setup.Options.OverviewScreen.SelectAutomation.BoolLedStateChanged += SelectAutomation_BoolLedStateChanged;
            root.Setup.Options.OverviewScreen.SelectOverview.BoolLedStateChanged += SelectOverview_BoolLedStateChanged;
            root.Setup.Options.OverviewScreen.SelectEffects.BoolLedStateChanged += SelectEffects_BoolLedStateChanged;
            root.Setup.Options.OverviewScreen.SelectSetup.BoolLedStateChanged += SelectSetup_BoolLedStateChanged;
        }
        private void SelectOverview_BoolLedStateChanged(object sender, EventArgs e)
        {
            SetDefaultExternalScreenSelection(sender, ScreenViewMenuRootItem.Overview);
        }

        private void SelectAutomation_BoolLedStateChanged(object sender, EventArgs e)
        {
            SetDefaultExternalScreenSelection(sender, ScreenViewMenuRootItem.Automation);
        }

        private void SelectEffects_BoolLedStateChanged(object sender, EventArgs e)
        {
            SetDefaultExternalScreenSelection(sender, ScreenViewMenuRootItem.Effects);
        }

        private void SelectSetup_BoolLedStateChanged(object sender, EventArgs e)
        {
            SetDefaultExternalScreenSelection(sender, ScreenViewMenuRootItem.Setup);
        }

        /// <summary>
        /// Returns unless the DataContext is a Root, the sender is a
        /// LedSwitchAssignerControlViewModel and its BoolLedState is true. For example, the
        /// SelectEffects LED turning on notifies Effects, while turning off notifies nothing.
        /// </summary>
        private void SetDefaultExternalScreenSelection(Object sender, ScreenViewMenuRootItem screenView)
        {
            if (!(DataContext is Root  root))
                return;

            if (!(sender is LedSwitchAssignerControlViewModel spbViewModel))
                return;

            if(!spbViewModel.BoolLedState)
                return;

            root.ApplicationViewSetup.NotifyApplicationViewController(screenView);
        }
        #endregion


        #region AppSelectionNotification
        protected sealed override void OnParentAppSelectedForView(bool selectionState)
        {

            // Selection (true) raises nothing; only deselection tells listeners the window left
            // its view.
            if (!selectionState)
            {
                DeselectedOrMoved?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Returns null, so this window supplies no details control.
        /// </summary>
        public Control DetailsView => null;
        public event EventHandler DeselectedOrMoved;
    }
}
