/*
 * Shows one path instance and passes changes that need collection-wide checks to its host through
 * events instead of applying them. A format radio button click raises RequestLocalFormatChange
 * with the chosen FormatId and remembers that button, so the host can undo it through
 * RefreshRadioButtons. The DSP check box raises RequestLocalDspEnabledChange in interop mode and
 * otherwise edits the view model directly. The feed-point menu opens and closes with
 * FeedTypePopupButton's Checked state. Previous/next navigation asks the host for the neighbouring
 * control through event args the host fills in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.NetworkTypes;
using PRIRORA.WpfCustomControls;
using PRIRORA.VirtualKeyboard;
using PRIRORA.ViewModel.ConsoleConfig;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
	/// <summary>
	/// Interaction logic for PathInstanceControl.xaml
	/// </summary>
	public partial class PathInstanceControl : UserControl, IHasPrevNext
	{
		/// <summary>
		/// Last format radio button clicked, kept so RefreshRadioButtons can uncheck it after the
		/// host refuses the format.
		/// </summary>
		private PriroraRadioButton mCheckedModeRadioButton;

		/// <summary>
		/// Defaults to false; while false, DSP check box clicks go straight to
		/// PathInstanceViewModel.Edit.
		/// </summary>
		public static readonly DependencyProperty IsInInteropModeProperty =
			DependencyProperty.Register(nameof(IsInInteropMode), typeof(bool), typeof(PathInstanceControl), new PropertyMetadata(false));

		public bool IsInInteropMode
		{
			get { return (bool)GetValue(IsInInteropModeProperty); }
			set { SetValue(IsInInteropModeProperty, value); }
		}

		public PathInstanceControl()
		{
			InitializeComponent();
			DataContextChanged += PathInstanceControl_DataContextChanged;
		}

		PriroraTextBox IHasPrevNext.EditableTextBox => RouteSourceBox;

		private void PathInstanceControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var pathViewModel = DataContext as PathInstanceViewModel;
			if (pathViewModel == null)
			{
				return;
			}

			SetupFeedPointPopupZone();
		}

		private void SetupFeedPointPopupZone()
		{
			var contextMenu = FeedTypePopupButton.ContextMenu;
			if (contextMenu != null)
			{
				// Copies the path view model onto the feed-point context menu so its items bind to
				// it.
				contextMenu.DataContext = DataContext;
			}
		}

		private void MenuItem_OnLoaded(object sender, RoutedEventArgs e)
		{
			var menuItem = (MenuItem)sender;
			// Checks the item whose header equals the feed text shown, so the open menu marks the
			// current feed point.
			menuItem.IsChecked = menuItem.Header.Equals(FeedText.Text);
		}

		private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
		{
			// Clears Checked when the menu closes, so the toggle matches the menu's state.
			FeedTypePopupButton.Checked = false;
		}

		private void ContextMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			ChangeFeedPoint(sender);
		}

		private void FeedTypePopupButton_Click(object sender, RoutedEventArgs e)
		{
			TogglePopup();
		}

		private void SendStemButton_OnClick(object sender, RoutedEventArgs e)
		{
			ToggleSendReceiveRoute();
		}

		private void TogglePopup()
		{
			FeedTypePopupButton.Checked = !FeedTypePopupButton.Checked;
		}

		/// <summary>
		/// Passes the opposite of SendStemButton.Checked to the view model; nothing happens without
		/// a path view model.
		/// </summary>
		private void ToggleSendReceiveRoute()
		{
			(DataContext as PathInstanceViewModel)?.SetLocalBusControlAsRoutingDestEnabled(!SendStemButton.Checked);
		}

		private void FeedTypePopupButton_OnCheckedChanged(object sender, RoutedEventArgs e)
		{
			if (FeedTypePopupButton.Checked)
			{
				FeedTypePopupButton.ContextMenu.PlacementTarget = FeedTypePopupButton;
				FeedTypePopupButton.ContextMenu.Placement = PlacementMode.Right; //place popup on its right side
				FeedTypePopupButton.ContextMenu.IsOpen = true; //launch popup
			}
			else
			{
				FeedTypePopupButton.ContextMenu.IsOpen = false; //close popup
			}
		}

		private void ChangeFeedPoint(object sender)
		{
			var pathInstance = DataContext as PathInstanceViewModel;
			if (pathInstance == null)
			{
				return;
			}

			var menuItem = sender as PriroraButton;
			if (menuItem == null)
			{
				return;
			}

			// Each menu button's DataContext holds the BusFeedPoint it selects.
			pathInstance.SetLocalFeedType((BusFeedPoint) menuItem.DataContext);

			TogglePopup();
		}

		private void FormatRadioButton_OnClick(object sender, RoutedEventArgs e)
		{
			OnRequestLocalFormatChange(sender);
		}

		public event System.EventHandler RequestLocalFormatChange;

		protected virtual void OnRequestLocalFormatChange(object sender)
		{
			var button = sender as PriroraRadioButton;
			if (button == null)
			{
				return;
			}
			// Stored before the DataContext check, so a later RefreshRadioButtons targets this
			// button.
			mCheckedModeRadioButton = button;
			var viewModel = (FormatIdSelectorViewModel) button.DataContext;
			if (viewModel == null)
			{
				return;
			}
			// The host decides; SetLocalFormat is never called here.
			RequestLocalFormatChange?.Invoke(this, new FormatIdValueEventArgs(viewModel.Id));
		}

		public void RefreshRadioButtons(FormatId formatId)
		{
			if (mCheckedModeRadioButton == null)
			{
				return;
			}
			var viewModel = mCheckedModeRadioButton.DataContext as FormatIdSelectorViewModel;
			if (viewModel == null)
			{
				return;
			}
			// Unchecks only when the clicked button's Id differs from formatId, so re-clicking the
			// current format leaves it checked.
			if (!viewModel.Id.Equals(formatId))
			{
				mCheckedModeRadioButton.IsChecked = false;
			}
		}

		public event System.EventHandler RequestLocalDspEnabledChange;

		protected virtual void OnRequestLocalDspEnabledChange(object sender)
		{
			var checkBox = sender as PriroraCheckBox;
			if (checkBox == null)
			{
				return;
			}
			// A null IsChecked is sent as false.
			RequestLocalDspEnabledChange?.Invoke(this, new BoolValueEventArgs(checkBox.IsChecked.HasValue && checkBox.IsChecked.Value));
		}

		private void ToEditEnableCheckBox_OnClick(object sender, RoutedEventArgs e)
		{
			var dspValue = sender as PriroraCheckBox;
			if (dspValue == null)
			{
				return;
			}
			var pathInstance = DataContext as PathInstanceViewModel;
			if (pathInstance == null)
			{
				return;
			}

			if (IsInInteropMode)
			{
				OnRequestLocalDspEnabledChange(sender);
			}
			else
			{
				// The same null-as-false rule applies, and outside interop mode no allowance check
				// is made.
				pathInstance.Edit(dspValue.IsChecked.HasValue && dspValue.IsChecked.Value);
			}
		}

		public event System.EventHandler RequestFindPreviousPath;

		protected virtual IHasPrevNext OnRequestFindPreviousPath()
		{
			// The host fills in PreviousOrNextTextBox; with no handler, or at either end of the
			// list, the result is null.
			var changeSelection = new PrevNextEventArgs();
			RequestFindPreviousPath?.Invoke(this, changeSelection);
			return changeSelection.PreviousOrNextTextBox;
		}

		public event System.EventHandler RequestFindNextPath;

		protected virtual IHasPrevNext OnRequestFindNextPath()
		{
			var changeSelection = new PrevNextEventArgs();
			RequestFindNextPath?.Invoke(this, changeSelection);
			return changeSelection.PreviousOrNextTextBox;
		}

		/// <summary>
		/// Both navigation members delegate to the event-raising methods, so the host's list order
		/// decides the neighbour.
		/// </summary>
		IHasPrevNext IHasPrevNext.GoToPrevious()
		{
			return OnRequestFindPreviousPath();
		}

		IHasPrevNext IHasPrevNext.GoToNext()
		{
			return OnRequestFindNextPath();
		}
	}
}
