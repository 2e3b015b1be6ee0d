/*
 * Code-behind for a control that lets the user pick a bus feed point and then a format for a new
 * path, raising NewPathAdded with that format's id. When the DataContext is a
 * PathCollectionViewModel, ChosenFeedPoint is set to the first feed point in
 * PathsType.AvailableFeedPoints. If that list is still null or empty, the control instead
 * subscribes to AvailableFeedPointsChanged and chooses the first point once some arrive.
 * _nodePathsViewModel marks the view model being monitored, so DataContextChanged, Loaded and
 * Unloaded can start and stop the subscription without doubling it. The feed-type button steps
 * straight to the other point when exactly two exist, and otherwise opens a context menu listing
 * them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.ConsoleConfig;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
    /// <summary>
    ///     Interaction logic for NewPathInstanceControl.xaml
    /// </summary>
    public partial class NewPathInstanceControl
    {
        /// <summary>
        /// Non-null while monitoring is active. It keeps the instance that was subscribed so
        /// StopMonitoring unsubscribes from that same PathsType even after DataContext has changed.
        /// </summary>
        private PathCollectionViewModel _nodePathsViewModel;

        public NewPathInstanceControl()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        #region ChosenFeedPoint

        /// <summary>
        /// PathsType_AvailableFeedPointsChanged only fills this in while it still equals
        /// BusFeedPoint.None.
        /// </summary>
        public static readonly DependencyProperty ChosenFeedPointProperty = DependencyProperty.Register(
            "ChosenFeedPoint", typeof(BusFeedPoint), typeof(NewPathInstanceControl),
            new PropertyMetadata(default(BusFeedPoint)));

        public BusFeedPoint ChosenFeedPoint
        {
            get => (BusFeedPoint)GetValue(ChosenFeedPointProperty);
            set => SetValue(ChosenFeedPointProperty, value);
        }

        #endregion

        /// <summary>
        /// The _nodePathsViewModel null check makes repeat calls do nothing; for example,
        /// DataContextChanged followed by Loaded subscribes only once.
        /// </summary>
        private void StartMonitoring()
        {
            if (DataContext is PathCollectionViewModel nodePathsViewModel &&
                _nodePathsViewModel is null)
            {
                // No feed points yet, so wait for the change event instead of indexing an empty
                // list.
                if (nodePathsViewModel.PathsType.AvailableFeedPoints is null
                 || nodePathsViewModel.PathsType.AvailableFeedPoints.Count == 0)
                {
                    nodePathsViewModel.PathsType.AvailableFeedPointsChanged +=
                        PathsType_AvailableFeedPointsChanged;
                }
                else
                {
                    // Overwrites any earlier choice with the first available point.
                    ChosenFeedPoint = nodePathsViewModel.PathsType.AvailableFeedPoints[0];
                }

                // Recorded in both branches so StopMonitoring and the one-shot guard know this
                // view model has been handled.
                _nodePathsViewModel = nodePathsViewModel;
            }
        }

        private void StopMonitoring()
        {
            if (_nodePathsViewModel is not null)
            {
                _nodePathsViewModel.PathsType.AvailableFeedPointsChanged -=
                    PathsType_AvailableFeedPointsChanged;

                _nodePathsViewModel = null;
            }
        }

        /// <summary>
        /// Stops first so the handler is detached from the old view model before anything is
        /// attached to the new one; a DataContext of another type leaves monitoring off.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            this.StopMonitoring();

            if (this.DataContext is not PathCollectionViewModel)
            {
                return;
            }

            this.UpdateContextMenuContext();
            this.StartMonitoring();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.StartMonitoring();
        }

        /// <summary>
        /// Detaches from the view model's event while the control is out of the tree; OnLoaded
        /// attaches again if it is reloaded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this.StopMonitoring();
        }

        private void PathsType_AvailableFeedPointsChanged(object sender, EventArgs e)
        {
            if (!(this.DataContext is PathCollectionViewModel nodePathsViewModel))
            {
                return;
            }

            if (!(sender is PathTypeDetailsViewModel pathType))
            {
                return;
            }

            // Ignore the event while the list is still empty or once a feed point has already been
            // chosen, so a user choice is not overwritten.
            if (pathType.AvailableFeedPoints.Count <= 0
             || this.ChosenFeedPoint != BusFeedPoint.None)
            {
                return;
            }

            this.ChosenFeedPoint = pathType.AvailableFeedPoints[0];
            // One-shot: after the first automatic pick, later list changes no longer reach this
            // handler.
            nodePathsViewModel.PathsType.AvailableFeedPointsChanged -= this.PathsType_AvailableFeedPointsChanged;
        }

        /// <summary>
        /// Gives the button's context menu the same DataContext so its bindings resolve against the
        /// same view model.
        /// </summary>
        private void UpdateContextMenuContext()
        {
            var contextMenu = this.FeedTypePopupButton.ContextMenu;

            if (contextMenu is not null)
            {
                contextMenu.DataContext = this.DataContext;
            }
        }

        private void FeedTypePopupButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is PathCollectionViewModel nodePathsViewModel))
            {
                return;
            }

            // Checked opens the menu to the right of the button, filled with the current feed
            // points; unchecked closes it.
            if (this.FeedTypePopupButton.Checked)
            {
                this.FeedTypePopupButton.ContextMenu.ItemsSource =
                    nodePathsViewModel.PathsType.AvailableFeedPoints;
                this.FeedTypePopupButton.ContextMenu.PlacementTarget = this.FeedTypePopupButton;
                this.FeedTypePopupButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                this.FeedTypePopupButton.ContextMenu.IsOpen = true;
            }
            else
            {
                this.FeedTypePopupButton.ContextMenu.IsOpen = false;
            }
        }

        private void FeedTypePopupButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is PathCollectionViewModel nodePathsViewModel))
            {
                return;
            }

            // With exactly two points a click just flips between them; with any other count it
            // flips Checked, which the checked-state handler turns into opening or closing the
            // menu.
            if (nodePathsViewModel.PathsType.AvailableFeedPoints.Count == 2)
            {
                this.ToggleChosenFeedPoint();
            }
            else
            {
                this.OnContextMenuLoad();
            }
        }

        private void ContextMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            this.OnContextMenuItemClick(sender);
        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Keeps the button's Checked state in step when the menu closes by any route, so the
            // next click opens it again.
            this.FeedTypePopupButton.Checked = false;
        }

        private void MenuItem_OnLoaded(object sender, RoutedEventArgs e)
        {

            var menuItem = (MenuItem)sender;
            // Marks the menu item whose feed point equals the one the button currently carries.
            menuItem.IsChecked = menuItem.DataContext.Equals(this.FeedTypePopupButton.DataContext);
        }

        /// <summary>
        /// Each format button acts as a one-shot action: it raises NewPathAdded and is then
        /// unchecked so it can be clicked again.
        /// </summary>
        private void FormatRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is not PriroraRadioButton radioButton)
            {
                return;
            }

            OnNewPathAdded((FormatNameAndIdData)radioButton.DataContext);
            radioButton.IsChecked = false;
        }

        private void OnContextMenuLoad()
        {
            FeedTypePopupButton.Checked = !FeedTypePopupButton.Checked;
        }

        /// <summary>
        /// Advances to the next feed point and wraps around. With two points and the current one at
        /// index 1: 1 + 1 = 2, which is &gt;= 2, so index 0 is chosen; a value not in the list
        /// gives IndexOf -1, so 0 and the first point.
        /// </summary>
        private void ToggleChosenFeedPoint()
        {
            if (!(this.DataContext is PathCollectionViewModel nodePathsViewModel))
            {
                return;
            }

            var currentItemValue = (BusFeedPoint)this.FeedTypePopupButton.DataContext;
            var currentItemIndex = nodePathsViewModel.PathsType.AvailableFeedPoints.IndexOf(currentItemValue) + 1;

            if (currentItemIndex >= nodePathsViewModel.PathsType.AvailableFeedPoints.Count)
            {
                currentItemIndex = 0;
            }

            this.ChosenFeedPoint = nodePathsViewModel.PathsType.AvailableFeedPoints[currentItemIndex];
        }

        private void OnContextMenuItemClick(object sender)
        {
            if (!(sender is PriroraButton senderButton))
            {
                return;
            }

            // The clicked menu button's DataContext is the feed point it represents; flipping
            // Checked afterwards closes the menu.
            this.ChosenFeedPoint = (BusFeedPoint)senderButton.DataContext;
            this.OnContextMenuLoad();
        }

        #region public event EventHandler NewPathAdded;

        public event EventHandler NewPathAdded;

        /// <summary>
        /// Wraps the format's IdFromFormatName in FormatIdValueEventArgs; nothing happens when
        /// there are no subscribers.
        /// </summary>
        protected virtual void OnNewPathAdded(FormatNameAndIdData formatData)
        {
            NewPathAdded?.Invoke(this, new FormatIdValueEventArgs(formatData.IdFromFormatName));
        }

        #endregion
    }
}
