using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.MainMenuButton.Data;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;

namespace PRIRORA.MainMenuButton
{
    /// <summary>
    /// Interaction logic for MainMenuButtonControl.xaml
    /// </summary>
    public partial class MainMenuButtonControl
    {
        private static readonly SeverityTraceSource s_sTrace = new SeverityTraceSource(nameof(MainMenuButtonControl), SourceLevels.Information);

        public MainMenuButtonControl()
        {
            InitializeComponent();
            DataContextChanged += MainMenuButtonControl_DataContextChanged;
        }


        /// <summary>
        /// Subscribes only when the new context is a MainMenuButtonViewModel; a later change of
        /// context does not unsubscribe from the previous one.
        /// </summary>
        private void MainMenuButtonControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is MainMenuButtonViewModel viewModel))
            {
                return;
            }

            viewModel.CurrentScreenView.ValueChanged += CurrentScreenView_ValueChanged;
        }

        /// <summary>
        /// Any change of screen or visibility reported from the network closes the open menu.
        /// </summary>
        private void CurrentScreenView_ValueChanged(object sender, FrontPanel.Shared.ApplicationViewController.ApplicationViewSelectionEventArgs e)
        {
            if (MainMenuButton.ContextMenu != null)
            {
                s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Current screen changed - closing context menu, Open={MainMenuButton.ContextMenu.IsOpen}, ScreenId - {e.ScreenId}");
                MainMenuButton.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// The menu item last pressed; a release or click only selects a screen when it comes from
        /// this same item, so a press on one item and release on another is ignored.
        /// </summary>
        object _objectPressed;

        private void ScreenPageRootMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Touch Down - Source - {e.OriginalSource.GetType().Name}");
            _objectPressed = sender;
        }


        private void ScreenPageRootMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Preview Mouse Down - Source - {e.OriginalSource.GetType().Name}");
            _objectPressed = sender;
        }


        private void ScreenPageRootMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;
            
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Touch Up - Source - {e.OriginalSource.GetType().Name}");
            CopyActivity(sender);
        }

        private void ScreenPageRootMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Click - Source - {e.OriginalSource.GetType().Name}");
            CopyActivity(sender);
        }

        /// <summary>
        /// Shared by the touch-up and click paths; both can fire for one press, and each call sends
        /// a selection request.
        /// </summary>
        private void CopyActivity(object pressedObject)
        {
            s_sTrace.TraceEvent(TraceEventType.Information, 0, "Setting Screen Page");
            if (_objectPressed == null || !_objectPressed.Equals(pressedObject))
            {
                s_sTrace.TraceEvent(TraceEventType.Information, 0, "Unable to set Screen Page");
                return;
            }
            MainMenuButtonViewModel dataContext = DataContext as MainMenuButtonViewModel;
            if (dataContext == null)
            {
                return;
            }
            System.Windows.Controls.MenuItem source = pressedObject as System.Windows.Controls.MenuItem;
            if (source == null){return;}
            object head = source.Header;
            ScreenPageMenuItemViewModel<ScreenViewMenuRootItem> screenPageMenuItem = 
                head as ScreenPageMenuItemViewModel<ScreenViewMenuRootItem>;

            // The header is expected to be a root-level screen page item; after the assert, a null
            // here would throw on the next line.
            PRIRORA.UtilsLib.PriroraAssert.Assert(screenPageMenuItem != null);
            s_sTrace.TraceEvent(TraceEventType.Information, 0, $"Attempting to select menu item {screenPageMenuItem.Name}");
            dataContext.SelectCurrentScreenView(screenPageMenuItem.Item);

            if (MainMenuButton.ContextMenu != null)
            {
                s_sTrace.TraceEvent(TraceEventType.Information, 0, "Closing context menu");
                MainMenuButton.ContextMenu.IsOpen = false;
            }
        }
    }
}
