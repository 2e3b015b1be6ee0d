/*
 * Manages a bank selector: layer panels shown one page at a time and bank panels, all created once
 * and then loaded into assigner scopes. When the current tile changes, the layer last chosen for
 * that tile is restored from LayerSelectedStatesDict and pressed. When the on-screen bank, the
 * preset/user toggles or a layer button change, the bank highlight is recomputed from the screen
 * bank's layer metadata. Each LayerBankPanelViewModel keeps a reference back to this parent,
 * writes its selection into the parent's dictionary and calls back to refresh highlights.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using AttachedCommandBehavior;
using PRIRORA.GraphicsAssignerLib;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Common
{
	public class BankSelectorViewModel : ContainerViewModel
	{
		public bool m_bankChangeSelectedHere;

		#region VM properties

		/// <summary>
		/// Maps a tile number to the zero-based index of the layer last selected on that tile.
		/// LayerBankPanelViewModel.Select writes it, and OnCurrentTileChanged reads it, adding 0
		/// for a tile seen the first time.
		/// </summary>
		public ConcurrentDictionary<int, int> LayerSelectedStatesDict { get { return _layerSelectedStatesDict; } }

		public string CurrentTileName
		{
			get { return _currentTileName; }
			set
			{
				if (_currentTileName == value)
				{
					return;
				}

				_currentTileName = value;
				OnPropertyChanged(nameof(CurrentTileName));
			}
		}

		public int CurrentLayerPage
		{
			get { return _currentLayerPage; }
			private set
			{
				if (_currentLayerPage == value)
				{
					return;
				}

				_currentLayerPage = value;
				OnPropertyChanged(nameof(CurrentLayerPage));
			}
		}

		public int TotalLayerPages
		{
			get { return _totalLayerPages; }
			private set
			{
				if (_totalLayerPages == value)
				{
					return;
				}

				_totalLayerPages = value;
				OnPropertyChanged(nameof(TotalLayerPages));
			}
		}

		public bool PageLeftEnabled
		{
			get { return _pageLeftEnabled; }
			set
			{
				if (_pageLeftEnabled == value)
				{
					return;
				}

				_pageLeftEnabled = value;
				OnPropertyChanged(nameof(PageLeftEnabled));
			}
		}

		public bool PageRightEnabled
		{
			get { return _pageRightEnabled; }
			set
			{
				if (_pageRightEnabled == value)
				{
					return;
				}

				_pageRightEnabled = value;
				OnPropertyChanged(nameof(PageRightEnabled));
			}
		}

		/// <summary>
		/// One entry per page indicator; paging moves the single true entry so it sits at index
		/// CurrentLayerPage - 1.
		/// </summary>
		public ObservableCollection<bool> CurrentLayerPageRadio
		{
			get { return _layerPageRadio; }
			private set
			{
				_layerPageRadio = value;
			}
		}

		/// <summary>
		/// The slice of LayerPanel shown on the current layer page; PageLayers replaces its
		/// contents rather than the collection itself.
		/// </summary>
		public RangeEnabledObservableCollection<LayerBankPanelViewModel> CurrentLayerPanelPage
		{
			get { return _currentLayerPanelPage; }
			set
			{
				_currentLayerPanelPage = value;
			}
		}

		/// <summary>
		/// Holds the first numBanksPerPage bank panels; it is filled once in the constructor and
		/// never paged.
		/// </summary>
		public LayerBankPanelViewModel[] CurrentBankPanelPage
		{
			get { return _currentBankPanelPage; }
			private set
			{
				_currentBankPanelPage = value;
			}
		}

		public LedSwitchAssignerControlViewModel PresetLayers { get { return _presetLayers; } }
		public LedSwitchAssignerControlViewModel UserLayers { get { return _userLayers; } }
		public LayerBankPanelViewModel[] LayerPanel { get { return _layerPanel; } }
		public LayerBankPanelViewModel[] BankPanel { get { return _bankPanel; } }
		public IntAssignerControlViewModel BankSelectorCurrentTile { get { return _bankSelectorCurrentTile; } }
		public TileListViewModel BankSelectorTileList { get { return _bankSelectTileList; } }
		public LedSwitchAssignerControlViewModel BankSelectorSendBankToScreen { get { return _bankSelectThisBank; } }
		public LayerPositionAssignerControlViewModel CurrentScreenBank { get { return _currentScreenBank; } }

		public ICommand PageLayersLeftCommand { get { return _pageLayersLeftCommand; } }
		public ICommand PageLayersRightCommand { get { return _pageLayersRightCommand; } }

		#endregion

		#region Registers

		private readonly ConcurrentDictionary<int, int> _layerSelectedStatesDict = new ConcurrentDictionary<int, int>();

		private string _currentTileName;
		private int _currentLayerPage;
		private int _totalLayerPages;
		private bool _pageLeftEnabled;
		private bool _pageRightEnabled;
		private ObservableCollection<bool> _layerPageRadio;
		private RangeEnabledObservableCollection<LayerBankPanelViewModel> _currentLayerPanelPage;
		private LayerBankPanelViewModel[] _currentBankPanelPage;

		private readonly LedSwitchAssignerControlViewModel _presetLayers;
		private readonly LedSwitchAssignerControlViewModel _userLayers;


		private readonly LayerBankPanelViewModel[] _layerPanel;
		private readonly LayerBankPanelViewModel[] _bankPanel;
		private readonly IntAssignerControlViewModel _bankSelectorCurrentTile;
		private readonly TileListViewModel _bankSelectTileList;
		private readonly LedSwitchAssignerControlViewModel _bankSelectThisBank;
		private readonly LayerPositionAssignerControlViewModel _currentScreenBank;

		private readonly ICommand _pageLayersLeftCommand;
		private readonly ICommand _pageLayersRightCommand;

		/// <summary>
		/// Page sizes used to slice LayerPanel and BankPanel, taken as given from the constructor.
		/// </summary>
		private readonly int _numLayersPerPage;
		private readonly int _numBanksPerPage;

		#endregion

		public BankSelectorViewModel(int numLayers, int numLayersPerPage, int numBanks, int numBanksPerPage) : base()
		{
			_numLayersPerPage = numLayersPerPage;
			_numBanksPerPage = numBanksPerPage;

			// Ceiling division, so a partial last page still counts: 20 layers at 8 per page give
			// 20 / 8 = 2 remainder 4, so 3 pages. numLayersPerPage must not be zero.
			TotalLayerPages = numLayers % numLayersPerPage == 0 ? numLayers / numLayersPerPage : (numLayers / numLayersPerPage) + 1;
			CurrentLayerPage = 1;
			CurrentLayerPageRadio = new ObservableCollection<bool>() { true, false, false };
			// Paging starts on page 1, so PageLeftEnabled keeps its default false, and right
			// paging is off only when there is a single page.
			PageRightEnabled = CurrentLayerPage != TotalLayerPages;

			AddChildren(

				_presetLayers = new LedSwitchAssignerControlViewModel(),
				_userLayers = new LedSwitchAssignerControlViewModel(),
				_bankSelectorCurrentTile = new IntAssignerControlViewModel(),
				_bankSelectTileList = new TileListViewModel(),
				_bankSelectThisBank = new LedSwitchAssignerControlViewModel(),
				_currentScreenBank = new LayerPositionAssignerControlViewModel()
			);

			// Panels get zero-based numbers matching their array index, which is what
			// LayerSelectedStatesDict stores and what OnCurrentTileChanged indexes by.
			var layerPanel = _layerPanel = Enumerable.Range(0, numLayers).Select(number => new LayerBankPanelViewModel(this, LayerBankPanelViewModel.LayerOrBank.Layer, number)).ToArray();
			AddChildren(layerPanel);

			var bankPanel = _bankPanel = Enumerable.Range(0, numBanks).Select(number => new LayerBankPanelViewModel(this, LayerBankPanelViewModel.LayerOrBank.Bank, number)).ToArray();
			AddChildren(bankPanel);

			CurrentLayerPanelPage = new RangeEnabledObservableCollection<LayerBankPanelViewModel>();
			CurrentBankPanelPage = new LayerBankPanelViewModel[numBanksPerPage];

			// Take tolerates fewer layers than a page holds, but Array.Copy throws unless there
			// are at least numBanksPerPage banks.
			CurrentLayerPanelPage.AddRange(LayerPanel.Take(_numLayersPerPage));
			Array.Copy(BankPanel, 0, CurrentBankPanelPage, 0, _numBanksPerPage);

			// The tile name and the restored layer depend on both the current tile number and the
			// tile list, so a change to either reruns OnCurrentTileChanged. Likewise, the bank
			// highlight reruns on a screen bank change or a preset/user toggle change.
			BankSelectorCurrentTile.IntValueChanged += OnCurrentTileChanged;
			BankSelectorTileList.ListChanged += OnCurrentTileChanged;
			CurrentScreenBank.EventArgsReceived += OnScreenBankChanged;
			PresetLayers.BoolLedStateChanged += OnScreenBankChanged;
			UserLayers.BoolLedStateChanged += OnScreenBankChanged;

			_pageLayersLeftCommand = new SimpleCommand() { ExecuteDelegate = PageLayersLeft };
			_pageLayersRightCommand = new SimpleCommand() { ExecuteDelegate = PageLayersRight };

		}

		public override void Load()
		{
			base.Load();
			// The six top-level controls are built under fixed names in one scope covering
			// keyboard and controller.
			using (var assignerScope = new AssignerScope { Regularity = AssignerRegularity.Keyboard | AssignerRegularity.Controller, Regular = AssignerRegularityHelper.Min(AssignerRegularity.Keyboard | AssignerRegularity.Controller) })
			{
				assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ PresetLayers, "BankSelectorPresetLayers" },
					{ UserLayers, "BankSelectorUserLayers" },
					{ BankSelectorCurrentTile, "BankSelectorCurrentTile" },
					{ BankSelectorTileList, "BankSelectorTileList" },
					{ BankSelectorSendBankToScreen, "BankSelectorSendBankToScreen" },
					{ CurrentScreenBank, "CurrentScreenBank" }
				});
			}

			// Layer panels share one prefixed scope, and Regular is bumped after each panel, so
			// the first is built with 1, the second with 2, and so on.
			using (var memberAssignerControlsScope = new AssignerScope { NamePrefix = "BankSelectLayerPanel.", Regularity = AssignerRegularity.QuickClick | AssignerRegularity.Keyboard, Regular = 1 })
			{
				LayerPanel.ForEach(layer =>
				{
					layer.LoadInScope(memberAssignerControlsScope);
					memberAssignerControlsScope.Regular++;
				});
			}

			// Bank panels follow the same numbering, restarting at 1, but in a QuickClick and
			// controller scope.
			using (var memberAssignerControlsScope = new AssignerScope { NamePrefix = "BankSelectBankPanel.", Regularity = AssignerRegularity.QuickClick | AssignerRegularity.Controller, Regular = 1 })
			{
				BankPanel.ForEach(bank =>
				{
					bank.LoadInScope(memberAssignerControlsScope);
					memberAssignerControlsScope.Regular++;
				});
			}
		}


		/// <summary>
		/// Moves one layer page left or right and does nothing at either end. It then refreshes the
		/// visible slice, the page indicator and both enable flags.
		/// </summary>
		private void PageLayers(Direction dir)
		{
			switch (dir)
			{
				case Direction.Left:
					if (CurrentLayerPage == 1)
					{
						return;
					}
					CurrentLayerPage--;
					// After the decrement the true indicator sits at index CurrentLayerPage, so it
					// moves back one place: going from page 2 to page 1 moves index 1 to 0.
					CurrentLayerPageRadio.Move(CurrentLayerPage, CurrentLayerPage - 1);
					// Page p shows layers from (p - 1) * perPage onward: with 8 per page, page 2
					// skips 8 and takes the next 8, or fewer on a partial last page.
					CurrentLayerPanelPage.ClearAndAddRange(LayerPanel.Skip(_numLayersPerPage * (CurrentLayerPage - 1)).Take(_numLayersPerPage));
					break;
				case Direction.Right:
					if (CurrentLayerPage == TotalLayerPages)
					{
						return;
					}
					CurrentLayerPage++;
					// After the increment the indicator moves from index CurrentLayerPage - 2 to
					// CurrentLayerPage - 1: going from page 1 to page 2 moves index 0 to 1.
					CurrentLayerPageRadio.Move(CurrentLayerPage - 2, CurrentLayerPage - 1);
					CurrentLayerPanelPage.ClearAndAddRange(LayerPanel.Skip(_numLayersPerPage * (CurrentLayerPage - 1)).Take(_numLayersPerPage));
					break;
			}
			PageRightEnabled = CurrentLayerPage != TotalLayerPages;
			PageLeftEnabled = CurrentLayerPage != 1;
		}

		/// <summary>
		/// Looks up the current tile number in the tile list; if the list is null or has no tile
		/// with that number, nothing changes.
		/// </summary>
		private void OnCurrentTileChanged(object sender, EventArgs e)
		{
			var newTile = BankSelectorCurrentTile.IntValue;

			var newTileTuple = BankSelectorTileList.Tiles?.Find(tile => tile.Item1 == newTile);
			if (newTileTuple == null)
			{
				return;
			}

			CurrentTileName = newTileTuple.Item2;

			// On a miss, TryGetValue leaves layerIndex at 0, so a new tile starts on the first
			// layer and that choice is recorded.
			int layerIndex = 0;
			if (!LayerSelectedStatesDict.TryGetValue(newTile, out layerIndex))
			{
				LayerSelectedStatesDict.TryAdd(newTile, 0);
			}

			// Only the restored layer keeps the highlight, and its button is pressed before the
			// bank highlight is re-evaluated.
			LayerPanel.ForEach(_ => _.ShowAsSelected = false);
			LayerPanel[layerIndex].ShowAsSelected = true;
			LayerPanel[layerIndex].SelectedButton.SendPress();
			UpdateLayerPopoutSelectedVisuals();

		}

		public void ClearLayersSelected()
		{
			LayerPanel.ForEach(_ => _.ShowAsSelected = false);
		}

		private void OnScreenBankChanged(object sender, EventArgs e)
		{
			UpdateLayerPopoutSelectedVisuals();
		}

		/// <summary>
		/// Highlights the bank panel matching the on-screen bank, but only when the metadata names
		/// the layer kind whose toggle is on, the current tile, and a layer whose button LED is
		/// lit. In every other case, all bank panels end up unhighlighted.
		/// </summary>
		public void UpdateLayerPopoutSelectedVisuals()
		{
			if (CurrentScreenBank.LayerMetadata == null)
			{
				return;
			}

			// Metadata is read as space-separated tokens: kind name, tile number, then one-based
			// layer number. Past the kind check, it must hold at least three tokens, and the last
			// two must parse as integers.
			string[] mdSplitStringArray = CurrentScreenBank.LayerMetadata.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (mdSplitStringArray.Length == 0 || (!mdSplitStringArray[0].Equals(LayerManager.s_systemLayerMetadataName) && !mdSplitStringArray[0].Equals(LayerManager.s_userLayerMetadataName)))
			{
				BankPanel.ForEach(_ => _.ShowAsSelected = false);
				return;
			}

			// && binds tighter than ||, so this is true for system layers with PresetLayers on, or
			// for user layers with UserLayers on.
			bool correctPresetMenu = mdSplitStringArray[0].Equals(LayerManager.s_systemLayerMetadataName) && PresetLayers.BoolLedState || mdSplitStringArray[0].Equals(LayerManager.s_userLayerMetadataName) && UserLayers.BoolLedState;
			bool correctTile = int.Parse(mdSplitStringArray[1]) == BankSelectorCurrentTile.IntValue;
			int selectedLayerIndex = int.Parse(mdSplitStringArray[2]);
			// The metadata layer number is one-based: 2 refers to LayerPanel[1].
			bool layerIsSelected = LayerPanel[selectedLayerIndex - 1].SelectedButton.BoolLedState;

			// Clearing first keeps at most one bank highlighted.
			BankPanel.ForEach(_ => _.ShowAsSelected = false );
			if (correctPresetMenu && correctTile && layerIsSelected)
			{
				// Integer division maps the bank index onto a bank panel: a BankIndex of 35 gives
				// 35 / 16 = 2, so BankPanel[2].
				int newSelectedBank = CurrentScreenBank.BankIndex / 16;
				BankPanel[newSelectedBank].ShowAsSelected = true;
			}

		}

		#region Enum

		private enum Direction { Left, Right }

		#endregion

		#region ICommands

		private void PageLayersLeft(object sender) => PageLayers(Direction.Left);
		private void PageLayersRight(object sender) => PageLayers(Direction.Right);

		#endregion

	}

	/// <summary>
	/// One layer or bank tile in the selector. It holds its own assigner controls and a reference
	/// back to the parent, so its selections update shared state and highlights.
	/// </summary>
	public class LayerBankPanelViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		#region Enums

		public enum LayerOrBank { Layer, Bank }

		#endregion

		#region VM properties

		public bool ShowAsSelected
		{
			get { return _showAsSelected; }
			set
			{
				if (value == _showAsSelected)
				{
					return;
				}

				_showAsSelected = value;
				OnPropertyChanged(nameof(ShowAsSelected));
			}
		}

		public LedSwitchAssignerControlViewModel SelectedButton { get { return _selectedButton; } }
		public LedAssignerControlViewModel Assigned { get { return _assigned; } }
		public GenericEnumValueNameAssignerControlViewModel Color { get { return _color; } }
		public LabelDisplayViewModel Name { get { return _name; } }
		public BoolAssignerControlViewModel Empty { get { return _empty; } }

		#endregion

		#region Registers

		private readonly LayerBankPanelViewModel.LayerOrBank _layerOrBank;
		private readonly BankSelectorViewModel _parentVm;
		private bool _showAsSelected;
		private readonly int _number;

		private readonly LedSwitchAssignerControlViewModel _selectedButton;
		private readonly LedAssignerControlViewModel _assigned;
		private readonly GenericEnumValueNameAssignerControlViewModel _color;
		private readonly LabelDisplayViewModel _name;
		private readonly BoolAssignerControlViewModel _empty;

		private readonly ICommand _selectCommand;

		#endregion

		public LayerBankPanelViewModel(BankSelectorViewModel parentVm, LayerBankPanelViewModel.LayerOrBank layerOrBank, int number)
		{
			_parentVm = parentVm;
			_layerOrBank = layerOrBank;
			_number = number;
			AddChildren(
				_selectedButton = new LedSwitchAssignerControlViewModel(),
				_assigned = new LedAssignerControlViewModel(),
				_color = new GenericEnumValueNameAssignerControlViewModel(),
				_name = new LabelDisplayViewModel(),
				_empty = new BoolAssignerControlViewModel()
				);

			_selectCommand = new SimpleCommand() { ExecuteDelegate = ExecuteSelect };
			SelectedButton.BoolLedStateChanged += OnSelectedButtonChanged;
		}

		/// <summary>
		/// Only layer buttons affect the bank highlight, since that highlight requires the matching
		/// layer's LED to be lit.
		/// </summary>
		private void OnSelectedButtonChanged(object sender, EventArgs e)
		{
			if (_layerOrBank == LayerOrBank.Layer)
			{
				_parentVm.UpdateLayerPopoutSelectedVisuals();
			}
		}

		#region ICommands

		public ICommand SelectCommand => _selectCommand;

		/// <summary>
		/// Does nothing without a parent, on an empty panel, or on a layer that is already
		/// selected.
		/// </summary>
		public void Select()
		{
			if (_parentVm == null || Empty.BoolValue || (_layerOrBank == LayerOrBank.Layer && SelectedButton.BoolLedState))
			{
				return;
			}

			// A layer records itself as the selection for the current tile, so returning to that
			// tile restores it. It then takes the highlight from its siblings and presses its
			// button.
			if (_layerOrBank == LayerOrBank.Layer)
			{
				_parentVm.LayerSelectedStatesDict[_parentVm.BankSelectorCurrentTile.IntValue] = _number;
				_parentVm.ClearLayersSelected();
				ShowAsSelected = true;
				SelectedButton.SendPress();
			}
			else if(_layerOrBank == LayerOrBank.Bank)
			{
				// A bank presses its own button first, then the parent's send-bank-to-screen
				// control.
				SelectedButton.SendPress();
				_parentVm.BankSelectorSendBankToScreen.SendPress();
			}
		}

		/// <summary>
		/// Builds this panel's five controls under fixed member names in the given scope, and the
		/// using disposes that scope when done.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			using (assignerScope)
			{
				// process members
				assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ SelectedButton, "SelectedButton" },
					{ Assigned, "Assigned" },
					{ Color, "Color" },
					{ Name, "Name" },
					{ Empty, "Empty" }
				});
			}
		}

		private void ExecuteSelect(object sender) => Select();

		#endregion
	}
}
