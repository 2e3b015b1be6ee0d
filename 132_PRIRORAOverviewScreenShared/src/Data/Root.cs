/*
 * Runs an overview screen whose banks of 16 strips switch between input, output and tile views.
 * Three LED switches pick the view, and three paging groups (current page, min, max) pick which
 * banks or tiles are on screen; each min/max pair is turned into a list of page buttons for
 * binding. Layer-change events from the input and output layers reset each paging max from the
 * number of regulars, and layer metadata from a helper control sets tile-view titles and colours.
 * ZoomMode changes how many banks and tiles make up a page and reapplies the active view. The
 * constructor wires the handlers and presses OutputAll, Load binds the controls into assigner
 * scopes, and MakeInitialAssignments assigns groups and the metadata control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.OverviewScreen.Shared.AssignerConfig.GroupBuilders;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.OverviewScreen.Shared.Data
{
	public class Root : SkeletonRootViewModel, IMakesInitialAssignments
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Root", System.Diagnostics.SourceLevels.Information);
		public StatusStripViewModel StatusStrip { get; }
		/// <summary>
		/// Unlinked deassigns the PathLink select-switch function, and any other value assigns it
		/// once.
		/// </summary>
		public EnumAssignerControlViewModel<PathLinkMode> LinkMode { get; }
		public LedSwitchAssignerControlViewModel InputView { get; }
		public LedSwitchAssignerControlViewModel OutputView { get; }
		public LedSwitchAssignerControlViewModel TileView { get; }

		public LedSwitchAssignerControlViewModel OutputAll { get; }
		public LedSwitchAssignerControlViewModel OutputPerAux { get; }
		public LedSwitchAssignerControlViewModel OutputPerMaster { get; }
		public LedSwitchAssignerControlViewModel OutputPerMixMinus { get; }
		public LedSwitchAssignerControlViewModel OutputPerStem { get; }
		public LedSwitchAssignerControlViewModel OutputPerTrackBus { get; }
		public LedSwitchAssignerControlViewModel OutputPerVca { get; }

		/// <summary>
		/// Page values are 1-based: the handlers subtract 1 before using them as offsets. A change
		/// to a Min or Max rebuilds the matching button list.
		/// </summary>
		public IntAssignerControlViewModel InputPaging { get; }
		public IntAssignerControlViewModel InputPagingMin { get;  }
		public IntAssignerControlViewModel InputPagingMax { get;  }
		public IntAssignerControlViewModel OutputPaging { get; }
		public IntAssignerControlViewModel OutputPagingMin { get;  }
		public IntAssignerControlViewModel OutputPagingMax { get;  }
		public IntAssignerControlViewModel TilePaging { get; }
		public IntAssignerControlViewModel TilePagingMin { get;  }
		public IntAssignerControlViewModel TilePagingMax { get; }

		/// <summary>
		/// An unzoomed page has 16 banks of 16 strips, so 256 strips. A zoomed page has 4 banks, so
		/// 64 strips.
		/// </summary>
		private const int StripsPerBank = 16;
		/// <summary>
		/// These three page sizes are derived values, set in the constructor and again in the
		/// ZoomMode setter. Paging offsets, page labels and tile mapping all read them.
		/// </summary>
		private int m_banksPerPage;
		private int m_stripsPerPage;
		private int m_tilesPerPage;

		/// <summary>
		/// Holds (tile id, tile name) pairs for channel tiles from the hardware config. It stays
		/// null until the first build and is filled only while empty.
		/// </summary>
		private List<Tuple<int, string>> m_configuredChanTileIdAndNames;
		/// <summary>
		/// Created once in MakeInitialAssignments; its DisplayChanged event carries layer metadata
		/// to this class.
		/// </summary>
		private AutoEventAssignerControl m_layerMetadataControl;
		/// <summary>
		/// Copy of the latest layer metadata. It is null until the first metadata event, and until
		/// then the tile view finds no layers.
		/// </summary>
		private List<LayerMetadata> m_layerMetadata;
		private readonly RedundancyIconsViewModel m_iconT1;
		private readonly RedundancyIconsViewModel m_iconT2;

		/// <summary>
		/// Stops a change between two linked modes from assigning PathLink a second time.
		/// </summary>
		private bool m_selectSwitchAssigned;
		private TupleList<int, string> m_inputButtonsList;
		/// <summary>
		/// Pairs each page number with its button label. The list is replaced as a whole, so the
		/// setter raises the change notification.
		/// </summary>
		public TupleList<int, string> InputButtonsList
		{
			get
			{
				return m_inputButtonsList;
			}
			set
			{
				m_inputButtonsList = value;
				OnPropertyChanged("InputButtonsList");
			}
		}

		private TupleList<int, string> m_outputButtonsList;

		public TupleList<int, string> OutputButtonsList
		{
			get
			{
				return m_outputButtonsList;
			}
			set
			{
				m_outputButtonsList = value;
				OnPropertyChanged("OutputButtonsList");
			}
		}

		private TupleList<int, string> m_tileButtonsList;

		public TupleList<int, string> TileButtonsList
		{
			get
			{
				return m_tileButtonsList;
			}
			set
			{
				m_tileButtonsList = value;
				OnPropertyChanged("TileButtonsList");
			}
		}


		private bool m_zoomMode;
		public bool ZoomMode
		{
			get
			{
				return m_zoomMode;
			}

			// Acts only on a real change. Zoomed gives 4 banks, 64 strips and 1 tile per page;
			// unzoomed gives 16 banks, 256 strips and 4 tiles per page. Only the first lit view,
			// in the order input, output, tile, is reapplied.
			set
			{
				if (value != m_zoomMode)
				{
					m_zoomMode = value;
					m_banksPerPage = m_zoomMode ? 4 : StripsPerBank;
					m_stripsPerPage = m_banksPerPage * StripsPerBank;
					m_tilesPerPage = m_zoomMode ? 1 : 4;

					OnPropertyChanged("ZoomMode");

					// Recomputes the page count first, then reapplies bank offsets with the new
					// banks-per-page.
					if (InputView.BoolLedState)
					{
						InputLayer_OnLayerChanged(0, 0);
						InputPaging_OnIntValueChanged(InputPaging, null);
					}
					else if (OutputView.BoolLedState)
					{
						// Pressing OutputAll returns the output filter to all outputs before the
						// filter visibility and the page count are refreshed.
						OutputAll.SendPress();
						UpdateOutputRegularityButtonsVisibility();
						OutputLayer_OnLayerChanged(0, 0);
					}
					else if (TileView.BoolLedState)
					{
						// Converts the 1-based tile page to the 0-based page that
						// ApplyTileLayersToBanks expects.
						ApplyTileLayersToBanks(TilePaging.IntValue - 1);
					}
				}
			}
		}

		private Dictionary<AssignerRegularity, OutputRegularityButtonConfiguration> m_outputRegularityButtonsConfiguration;
		public Dictionary<AssignerRegularity, OutputRegularityButtonConfiguration> OutputRegularityButtonsConfiguration
		{
			get
			{
				return m_outputRegularityButtonsConfiguration;
			}
			set
			{
				// Assigning the same dictionary instance raises no notification. Callers that only
				// change entries notify for themselves.
				if (value == m_outputRegularityButtonsConfiguration)
				{
					return;
				}

				m_outputRegularityButtonsConfiguration = value;
				OnPropertyChanged("OutputRegularityButtonsConfiguration");
			}
		}

		public ReadOnlyObservableCollection<OverviewBankViewModel> Banks { get; private set; }

		/// <summary>
		/// Sizes output paging from the layer of the selected filter. SingleOrDefault would throw
		/// if two entries were selected, which ZoomOutputsSelectionChanged prevents by clearing
		/// every entry before flagging one.
		/// </summary>
		private void OutputLayer_OnLayerChanged(int index1, int index2)
		{
			var selectedRegularityItem = OutputRegularityButtonsConfiguration.SingleOrDefault(item => item.Value.IsSelected);
			// When no filter is selected, this falls back to the configuration for
			// AssignerRegularity.Output.
			var configurationString =  selectedRegularityItem.Value != null ? selectedRegularityItem.Value.ConfigurationCode : OutputRegularityButtonsConfiguration[AssignerRegularity.Output].ConfigurationCode;
			int numInputRegulars = ((BaseOverviewLayer)LayerManager.Instance.GetLayer(configurationString)).GetNumberOfRegulars();
			// Example: 300 regulars give ceil(300/256) = 2 pages unzoomed and ceil(300/64) = 5
			// pages zoomed. Zero regulars still give 1 page because of Math.Max.
			int maxOutputPaging = Math.Max((int)Math.Ceiling((double)numInputRegulars / (double)m_stripsPerPage), 1);
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
				$"OutputLayer_OnLayerChanged: Setting OutputPagingMax to {maxOutputPaging} numInputRegulars was {numInputRegulars}");
			OutputPagingMax.RequestSetValue(maxOutputPaging);
		}

		private void InputLayer_OnLayerChanged(int index1, int index2)
		{
			int numInputRegulars = LayerManager.Instance.GetLayer("Input").GetNumberOfRegulars();
			// Uses the same page arithmetic as output paging, with the fixed "Input" layer.
			int maxInputPaging = Math.Max((int)Math.Ceiling((double)numInputRegulars / (double)m_stripsPerPage), 1);
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
				$"InputLayer_OnLayerChanged: Setting InputPagingMax to {maxInputPaging} numInputRegulars was {numInputRegulars}");
			InputPagingMax.RequestSetValue(maxInputPaging);
		}

		public Root()
			: base(ScreenViewMenuRootItem.Overview)
		{
			// The page sizes must be set before Banks is built, because the bank count comes from
			// m_banksPerPage, which is 16 at this point.
			m_banksPerPage = StripsPerBank;
			m_stripsPerPage = m_banksPerPage * StripsPerBank;
			m_tilesPerPage = 4;

			m_iconT1 = new RedundancyIconsViewModel(NetworkTypes.Redundancy.RedundancyRank.Main);
			m_iconT2 = new RedundancyIconsViewModel(NetworkTypes.Redundancy.RedundancyRank.Backup);

			AddChildren
			(
				StatusStrip = new StatusStripViewModel { RedundancyIconsT1 = m_iconT1, RedundancyIconsT2 = m_iconT2 }
			);

			AddChildren
			(
				LinkMode = new EnumAssignerControlViewModel<PathLinkMode>(),
				InputView = new LedSwitchAssignerControlViewModel(),
				OutputView = new LedSwitchAssignerControlViewModel(),
				TileView = new LedSwitchAssignerControlViewModel(),

				OutputAll = new LedSwitchAssignerControlViewModel(),
				OutputPerAux = new LedSwitchAssignerControlViewModel(),
				OutputPerMaster = new LedSwitchAssignerControlViewModel(),
				OutputPerMixMinus = new LedSwitchAssignerControlViewModel(),
				OutputPerStem = new LedSwitchAssignerControlViewModel(),
				OutputPerTrackBus = new LedSwitchAssignerControlViewModel(),
				OutputPerVca = new LedSwitchAssignerControlViewModel(),

				InputPaging = new IntAssignerControlViewModel(),
				InputPagingMin = new IntAssignerControlViewModel(),
				InputPagingMax = new IntAssignerControlViewModel(),
				OutputPaging = new IntAssignerControlViewModel(),
				OutputPagingMin = new IntAssignerControlViewModel(),
				OutputPagingMax = new IntAssignerControlViewModel(),
				TilePaging = new IntAssignerControlViewModel(),
				TilePagingMin = new IntAssignerControlViewModel(),
				TilePagingMax = new IntAssignerControlViewModel()
			);

			// Builds banks numbered 1 to 16, each with 16 strips. The collection is never rebuilt,
			// so in zoom mode the tile loop uses only the first four banks.
			AddChildren
			(
				Banks = Enumerable.Range(1, m_banksPerPage).Select(n => new OverviewBankViewModel(n, StripsPerBank)).BuildReadOnlyObservableCollection()
			);

			OutputRegularityButtonsConfiguration = new Dictionary<AssignerRegularity, OutputRegularityButtonConfiguration>
			{
				{ AssignerRegularity.Output,  new OutputRegularityButtonConfiguration(OutputAll.BoolLedState, Visibility.Visible, true,  "Output") },
				{ AssignerRegularity.OutputPerAux,  new OutputRegularityButtonConfiguration(OutputPerAux.BoolLedState, Visibility.Visible, true,  "OutputPerAux") },
				{ AssignerRegularity.OutputPerMaster,  new OutputRegularityButtonConfiguration(OutputPerMaster.BoolLedState, Visibility.Visible, true,  "OutputPerMaster") },
				{ AssignerRegularity.OutputPerMixMinus,  new OutputRegularityButtonConfiguration(OutputPerMixMinus.BoolLedState, Visibility.Visible, true,  "OutputPerMixMinus") },
				{ AssignerRegularity.OutputPerStem,  new OutputRegularityButtonConfiguration(OutputPerStem.BoolLedState, Visibility.Visible, true,  "OutputPerStem") },
				{ AssignerRegularity.OutputPerTrackBus,  new OutputRegularityButtonConfiguration(OutputPerTrackBus.BoolLedState, Visibility.Visible, true,  "OutputPerTrackBus") },
				{ AssignerRegularity.OutputPerVca,  new OutputRegularityButtonConfiguration(OutputPerVca.BoolLedState, Visibility.Visible, true,  "OutputPerVca") }
			};

			// All three view switches share one handler, which resets paging and swaps bank
			// layers.
			InputView.BoolLedStateChanged += View_OnBoolStateChanged;
			OutputView.BoolLedStateChanged += View_OnBoolStateChanged;
			TileView.BoolLedStateChanged += View_OnBoolStateChanged;

			InputPaging.IntValueChanged += InputPaging_OnIntValueChanged;
			InputPagingMin.IntValueChanged += InputPagingRange_OnValueChanged;
			InputPagingMax.IntValueChanged += InputPagingRange_OnValueChanged;

			OutputPaging.IntValueChanged += OutputPaging_OnIntValueChanged;
			OutputPagingMin.IntValueChanged += OutputPagingRange_OnValueChanged;
			OutputPagingMax.IntValueChanged += OutputPagingRange_OnValueChanged;

			TilePaging.IntValueChanged += TilePaging_OnIntValueChanged;
			TilePagingMin.IntValueChanged += TilePagingRange_OnValueChanged;
			TilePagingMax.IntValueChanged += TilePagingRange_OnValueChanged;

			LinkMode.ValueChanged += LinkMode_OnValueChanged;

			// All seven output filter buttons share one handler, which picks the layer shown by
			// the banks.
			OutputAll.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerAux.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerMaster.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerMixMinus.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerStem.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerTrackBus.BoolLedStateChanged += ZoomOutputsSelectionChanged;
			OutputPerVca.BoolLedStateChanged += ZoomOutputsSelectionChanged;

			//Assign the select switches for the banks
			((SelectSwitchManager)OverviewBankSelectSwitchManager.Instance).SetBaseFuncs("StripControls", 0, true, SelectSwitchManager.SelectSwitchMode.Normal, AssignerFunctionLocation.ButtonBar);

			// The layer-changed handler is subscribed only if the layer has the expected type.
			// Otherwise an error is logged and that paging max no longer follows layer changes.
			if (LayerManager.Instance.GetLayer("Input") is InputLayer inputLayer)
			{
				inputLayer.OnLayerChanged += InputLayer_OnLayerChanged;
			}
			else
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Root: Input layer not found!");
			}

			if (LayerManager.Instance.GetLayer("Output") is OutputLayer outputLayer)
			{
				outputLayer.OnLayerChanged += OutputLayer_OnLayerChanged;
			}
			else
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Root: Output layer not found!");
			}

			//Initialise to outputting
			OutputAll.SendPress();
		}

		private void LinkMode_OnValueChanged(object sender, EventArgs eventArgs)
		{
			if (LinkMode.Value == PathLinkMode.Unlinked)
			{
				OverviewBankSelectSwitchManager.Instance.DeAssign("PathLink");
				m_selectSwitchAssigned = false;
			}
			else
			{
				// The flag makes repeated linked values a no-op until Unlinked clears it.
				if (!m_selectSwitchAssigned)
				{
					OverviewBankSelectSwitchManager.Instance.Assign("PathLink", replaceExisting: false,
						selectSwitchMode: SelectSwitchManager.SelectSwitchMode.PathLink, linkLocation: AssignerFunctionLocation.ButtonBar);
					m_selectSwitchAssigned = true;
				}
			}
		}

		/// <summary>
		/// Ignores event args that do not carry metadata. Button visibility is updated first, then
		/// the metadata is copied and the tile list and tile page count are rebuilt. The tile view
		/// is redrawn only when it is showing.
		/// </summary>
		private void LayerMetadata_OnDisplayChanged(object sender, ValueEventArgs eventArgs)
		{
			if (eventArgs is LayerMetadataValueEventArgs metadataValueEventArgs)
			{
				UpdateOutputRegularityButtonsVisibility();
				// A new List copies the incoming sequence, so later changes to the event's
				// collection do not reach this state.
				m_layerMetadata = new List<LayerMetadata>(metadataValueEventArgs.Metdata);
				BuildTileLayersAndBanks();

				if (TileView.BoolLedState)
				{
					ApplyTileLayersToBanks(TilePaging.IntValue - 1);
				}
			}
		}

		private void InputPaging_OnIntValueChanged(object sender, EventArgs eventArgs)
		{
			if (InputView.BoolLedState)
			{
				foreach (var bankViewModel in Banks)
				{
					// Example: input page 3 gives offset (3-1)*16 = 32 banks unzoomed and (3-1)*4
					// = 8 banks zoomed. All banks receive the same offset.
					bankViewModel.SetBankOffset((InputPaging.IntValue - 1) * m_banksPerPage);
				}
			}
		}

		private void InputPagingRange_OnValueChanged(object sender, EventArgs eventArgs)
		{
			var newPagingButtons = new TupleList<int, string>();
			// The range covers Min to Max inclusive, and its count is Max - Min + 1. Max equal to
			// Min - 1 gives an empty list. Example: Min 1 and Max 3 unzoomed give "1-256",
			// "257-512" and "513-768".
			foreach (var p in Enumerable.Range(InputPagingMin.IntValue, InputPagingMax.IntValue - InputPagingMin.IntValue + 1))
			{
				newPagingButtons.Add(p, GetPageButtonContentStr(p, m_stripsPerPage));
			}
			InputButtonsList = newPagingButtons;
		}

		private void OutputPaging_OnIntValueChanged(object sender, EventArgs eventArgs)
		{
			if (OutputView.BoolLedState)
			{
				foreach (var bankViewModel in Banks)
				{
					bankViewModel.SetBankOffset((OutputPaging.IntValue - 1) * m_banksPerPage);
				}
			}
		}

		private void OutputPagingRange_OnValueChanged(object sender, EventArgs eventArgs)
		{
			var newPagingButtons = new TupleList<int, string>();
			foreach (var p in Enumerable.Range(OutputPagingMin.IntValue, OutputPagingMax.IntValue - OutputPagingMin.IntValue + 1))
			{
				// The Page format makes zoomed output buttons show plain page numbers instead of
				// strip ranges.
				newPagingButtons.Add(p, GetPageButtonContentStr(p, m_stripsPerPage, PageButtonContentFormat.Page));
			}
			OutputButtonsList = newPagingButtons;
		}

		private void TilePaging_OnIntValueChanged(object sender, EventArgs eventArgs)
		{
			if (TileView.BoolLedState)
			{
				ApplyTileLayersToBanks(TilePaging.IntValue - 1);
			}
		}

		private void TilePagingRange_OnValueChanged(object sender, EventArgs eventArgs)
		{
			var newPagingButtons = new TupleList<int, string>();
			foreach (var p in Enumerable.Range(TilePagingMin.IntValue, TilePagingMax.IntValue - TilePagingMin.IntValue + 1))
			{
				// Tile labels count tiles. Unzoomed, page 2 at 4 tiles per page reads "5-8".
				newPagingButtons.Add(p, GetPageButtonContentStr(p, m_tilesPerPage));
			}
			TileButtonsList = newPagingButtons;
		}

		/// <summary>
		/// Builds a page button label. Page format in zoom mode gives the page number, and zoom
		/// with the tile view gives "Tile n". Otherwise the label is the item range, and the
		/// zero-width space after the dash lets the label wrap there.
		/// </summary>
		private string GetPageButtonContentStr(int pageNum, int numItemsPerPage, PageButtonContentFormat format = PageButtonContentFormat.Item)
		{
			if (ZoomMode && format == PageButtonContentFormat.Page)
			{
				return pageNum.ToString();
			}

			if (ZoomMode && TileView.BoolLedState)
			{
				return $"Tile {pageNum}";
			}

			// Example: pageNum 2 with 256 items per page gives first item 257 and last item 512.
			int firstItem = ((pageNum - 1) * numItemsPerPage) + 1;
			int lastItem = (pageNum) * numItemsPerPage;
			return firstItem + "-\u200B" + lastItem;
		}

		/// <summary>
		/// On any view switch the input, output and tile paging return to page 1. If a page is already 1,
		/// no change event would fire, so its handler is called directly to reapply the offsets.
		/// </summary>
		private void View_OnBoolStateChanged(object sender, EventArgs eventArgs)
		{
			if (InputPaging.IntValue != 1)
			{
				InputPaging.RequestSetValue(1);
			}
			else
			{
				InputPaging_OnIntValueChanged(InputPaging, null);
			}

			if (TilePaging.IntValue != 1)
			{
				TilePaging.RequestSetValue(1);
			}
			else
			{
				TilePaging_OnIntValueChanged(TilePaging, null);
			}

			if (OutputPaging.IntValue != 1)
			{
				OutputPaging.RequestSetValue(1);
			}
			else
			{
				OutputPaging_OnIntValueChanged(OutputPaging, null);
			}

			// In the tile view, bank layers come from ApplyTileLayersToBanks, which runs through
			// the tile paging handler above.
			if (!TileView.BoolLedState)
			{

				if (InputView.BoolLedState)
				{
					// Every bank is reset to the "Input" layer before the input page count is
					// recomputed from that layer.
					Banks.ForEach(bankViewModel => { bankViewModel.SwapAndResetLayer("Input"); });

					InputLayer_OnLayerChanged(0, 0);
				}
				else if (OutputView.BoolLedState)
				{
					UpdateOutputRegularityButtonsVisibility();
					// Reuses the filter handler to swap the banks to the selected output layer and
					// recompute output paging.
					ZoomOutputsSelectionChanged(null, null);
				}
				else
				{
					// When no view is lit, the banks are reset to an empty layer name.
					Banks.ForEach(bankViewModel => { bankViewModel.SwapAndResetLayer(string.Empty); });
				}
			}
		}

		/// <summary>
		/// Hides each filter button whose regularity has no paths in the full output layer, and
		/// shows it otherwise. The "Output" entry is never hidden. If a hidden filter was selected,
		/// OutputAll is pressed to fall back to all outputs.
		/// </summary>
		private void UpdateOutputRegularityButtonsVisibility()
		{
			OutputLayer outputLayer = (OutputLayer)LayerManager.Instance.GetLayer(OutputRegularityButtonsConfiguration[AssignerRegularity.Output].ConfigurationCode);

			OutputRegularityButtonsConfiguration.Keys.ToList().ForEach(key =>
			{
				if (key != AssignerRegularity.Output)
				{
					if (outputLayer.GetPathsOfRegularity(key).Any())
					{
						OutputRegularityButtonsConfiguration[key].Visibility = Visibility.Visible;
					}
					else
					{
						OutputRegularityButtonsConfiguration[key].Visibility = Visibility.Collapsed;
						if (OutputRegularityButtonsConfiguration[key].IsSelected)
						{
							OutputAll.SendPress();
						}
					}
				}
			});

			// Only properties of entries changed and the dictionary reference did not, so the
			// setter would not notify; the notification is raised here directly.
			OnPropertyChanged("OutputRegularityButtonsConfiguration");
		}

		private void ZoomOutputsSelectionChanged(object sender, EventArgs e)
		{
			// Does nothing unless the output view is lit.
			if (OutputRegularityButtonsConfiguration == null || Banks == null || !OutputView.BoolLedState)
			{
				return;
			}

			var swapConfigurationString = OutputRegularityButtonsConfiguration[AssignerRegularity.Output].ConfigurationCode;

			// Clears every entry first, so at most one entry ends up selected.
			OutputRegularityButtonsConfiguration.Keys.ToList().ForEach(key => 
			{
				OutputRegularityButtonsConfiguration[key].IsSelected = false;
			});

			// Unzoomed, the filter buttons are ignored: no entry stays selected and the banks show
			// the full "Output" layer. Zoomed, the first lit button in the order Aux, Master,
			// MixMinus, Stem, TrackBus, Vca, All is selected. If none is lit, the method returns
			// with every entry cleared and the banks untouched.
			if (ZoomMode)
			{
				if (OutputPerAux.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerAux].IsSelected = true;
				}
				else if (OutputPerMaster.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerMaster].IsSelected = true;
				}
				else if (OutputPerMixMinus.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerMixMinus].IsSelected = true;
				}
				else if (OutputPerStem.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerStem].IsSelected = true;
				}
				else if (OutputPerTrackBus.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerTrackBus].IsSelected = true;
				}
				else if (OutputPerVca.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.OutputPerVca].IsSelected = true;
				}
				else if (OutputAll.BoolLedState)
				{
					OutputRegularityButtonsConfiguration[AssignerRegularity.Output].IsSelected = true;
				}
				else
				{
					return;
				}
				// Single cannot throw here, because exactly one entry was flagged just above.
				swapConfigurationString = OutputRegularityButtonsConfiguration.Single(item => item.Value.IsSelected).Value.ConfigurationCode;
			}

			// The layers are swapped before paging is recomputed, so the page count reflects the
			// layer now shown.
			Banks.ForEach(bankViewModel => { bankViewModel.SwapAndResetLayer(swapConfigurationString); });

			OutputLayer_OnLayerChanged(0, 0);
		}

		/// <summary>
		/// Creates the tile list if needed and queries the hardware config only while the list is
		/// empty. With no channel tiles configured, the config is queried again on every call. The
		/// tile page count is then updated.
		/// </summary>
		private void BuildTileLayersAndBanks()
		{
			if (m_configuredChanTileIdAndNames == null)
			{
				m_configuredChanTileIdAndNames = new List<Tuple<int, string>>();
			}

			if (m_configuredChanTileIdAndNames.Count == 0)
			{
				var channelTilesInConfig = ConsoleHardwareConfigStore.GetTileConfigs().Where(tile => tile.TileType.IsChannelTileType());
				foreach (var item in channelTilesInConfig)
				{
					m_configuredChanTileIdAndNames.Add(new Tuple<int, string>(item.Id, item.Name));
				}
			}
			
			SetTilePagingMaxValue();
		}

		/// <summary>
		/// Fills each bank on a tile page from the tile list and the metadata. bankIndex %
		/// tilesPerPage picks the tile within the page, and bankIndex / tilesPerPage picks which
		/// bank of that tile is shown. Unzoomed, page 1 with bankIndex 6 gives tile 6 and bank 1 of
		/// it. Zoomed, the four banks show banks 0 to 3 of the single tile at index page.
		/// </summary>
		private void ApplyTileLayersToBanks(int page)
		{
			if (m_configuredChanTileIdAndNames == null)
			{
				BuildTileLayersAndBanks();
			}
			else
			{
				SetTilePagingMaxValue();
			}

			if (m_configuredChanTileIdAndNames != null)
			{
				for (int bankIndex = 0; bankIndex < m_banksPerPage; bankIndex++)
				{	
					var bankViewModel = Banks[bankIndex];

					int itemOffset = (bankIndex % m_tilesPerPage) + (page * m_tilesPerPage);
					int bankOffset = (int)Math.Floor((double)bankIndex / (double)m_tilesPerPage);

					var tileItem = m_configuredChanTileIdAndNames.Count > itemOffset ? m_configuredChanTileIdAndNames[itemOffset] : null;

					// This picks the first metadata entry for the tile that has its layer on the
					// tile. Until layer metadata has arrived, m_layerMetadata is null and no
					// entry is found.
					var layerItem = tileItem != null ? m_layerMetadata?.FirstOrDefault(l => l.TileId.Equals(tileItem.Item1) && l.LayerOnTile) : null;
					var bankItem = layerItem != null && layerItem.Banks.Count > bankOffset ? layerItem.Banks[bankOffset] : null;

					// Builds text like "Name, 'Layer' (Layer 3), 'Bank' (Bank 2)", skipping any
					// part that was not found. It is applied only when all three parts exist.
					var title = "";
					if (tileItem != null)
					{
						title = title + tileItem.Item2 + ", ";
					}
					if (layerItem != null)
					{
						title = title + "'" + layerItem.LayerName + "'" + " (Layer " + layerItem.LayerRegular + "), ";
					}
					if (bankItem != null)
					{
						title = title + "'" + bankItem.BankName + "'" + " (Bank " + bankItem.BankRegular + ")";
					}

					// Uses the bank colour unless it is Unlit, then the layer colour, then Unlit.
					// A bank that is on the tile is marked Tile instead. The colour is set even
					// when the bank is cleared below.
					var colour = bankItem != null && bankItem.BankColour != LedColourType.Unlit ? bankItem.BankColour : layerItem?.LayerColour ?? LedColourType.Unlit;

					if (bankItem != null && bankItem.BankOnTile)
					{
						colour = LedColourType.Tile;
					}

					// A bank shows a layer only when its tile, layer and bank are all found.
					// Otherwise it is cleared to an empty layer, bank number 0 and no title.
					if (tileItem != null && layerItem != null && bankItem != null)
					{
						bankViewModel.SwapLayer(layerItem.LayerId);
						bankViewModel.SetDisplayBankNumber(bankItem.BankRegular);
						bankViewModel.SetTitle(title);
					}
					else
					{
						bankViewModel.SwapLayer("");
						bankViewModel.SetDisplayBankNumber(0);
						bankViewModel.SetTitle("");
					}

					bankViewModel.Colour = colour;
				}
			}
		}

		private void SetTilePagingMaxValue()
		{
			// Example: 6 channel tiles give ceil(6/4) = 2 pages unzoomed and 6 pages zoomed. No
			// tiles give 0.
			var newMaxValue = (int)Math.Ceiling((double)m_configuredChanTileIdAndNames.Count / m_tilesPerPage);
			TilePagingMax.RequestSetValue(newMaxValue);
		}

		public override void Load()
		{
			// The base load runs before any control is bound. All root controls share the Root
			// scope with regular 1 and index 0.
			base.Load();

			using (var rootScope = new AssignerScope
			{
				Regularity = AssignerRegularity.Root,
				Regular = 1,
				Index = 0
			})
			{
				LoadAllScopedChildren(rootScope);

				// Each Extend call binds its controls by name under that group's prefix.
				using (var assignerControlScope = rootScope.Extend("OverviewScreenControls."))
				{
					assignerControlScope.BuildAssignerControls
					(
						new Dictionary<IBuildsAssignerControl, string>
						{
							{ LinkMode, "LinkMode" }
						}
					);
				}

				using (var rootButtonsControlScope = rootScope.Extend("OverviewRootButtons."))
				{
					//These are not scoped to the layer as it allows us to switch layers without having to assign/de-assign buttons
					rootButtonsControlScope.BuildAssignerControls
					(
						new Dictionary<IBuildsAssignerControl, string>
						{
							{ InputView, "InputViewSelected" },
							{ OutputView, "OutputViewSelected" },
							{ TileView, "TileViewSelected" },

							{ InputPaging, "InputPaging" },
							{ InputPagingMin, "InputPagingMin" },
							{ InputPagingMax, "InputPagingMax" },
							{ OutputPaging, "OutputPaging" },
							{ OutputPagingMin, "OutputPagingMin"},
							{ OutputPagingMax, "OutputPagingMax" },
							{ TilePaging, "TilePaging" },
							{ TilePagingMin, "TilePagingMin"},
							{ TilePagingMax, "TilePagingMax" }
						}
					);
				}

				using (var zoomOutputTypeButtonScope = rootScope.Extend("OverviewZoomOutputTypeButtons."))
				{
					//These are not scoped to the layer as it allows us to switch layers without having to assign/de-assign buttons
					zoomOutputTypeButtonScope.BuildAssignerControls
					(
						new Dictionary<IBuildsAssignerControl, string>
						{
							{ OutputAll, "DisplayOutputAll" },
							{ OutputPerAux, "DisplayOutputPerAux" },
							{ OutputPerMaster, "DisplayOutputPerMaster" },
							{ OutputPerMixMinus, "DisplayOutputPerMixMinus" },
							{ OutputPerStem, "DisplayOutputPerStem" },
							{ OutputPerTrackBus, "DisplayOutputPerTrackBus" },
							{ OutputPerVca, "DisplayOutputPerVca" }
						}
					);
				}

				// The redundancy icons bind in a separate Status scope with regular 0, which does
				// not depend on the root scope.
				using (var redundancyScope = new AssignerScope
				{
					Regularity = AssignerRegularity.Status,
					Regular = 0
				})
				{
					m_iconT1.LoadInScope(redundancyScope);
					m_iconT2.LoadInScope(redundancyScope);
				}
			}
		}

		/// <summary>
		/// Assigns the top-level, root and status-bar groups. The metadata helper control is
		/// created and assigned only on the first call, so repeated calls do not add duplicate
		/// DisplayChanged subscriptions.
		/// </summary>
		public void MakeInitialAssignments()
		{
			//top level control group
			GroupManager.Instance.Assign(OverviewGroups.TopLevelControlGroupId, OverviewGroups.TopLevelFunctionGroupId);

			if (m_layerMetadataControl == null)
			{
				//Metadata updates
				m_layerMetadataControl = new AutoEventAssignerControl("LayerMetadata_HelperCtrl", AssignerRegularity.Helper, 0, 0);
				m_layerMetadataControl.DisplayChanged += LayerMetadata_OnDisplayChanged;
				AssignerLib.Assigner.TheAssigner.AssignByName(m_layerMetadataControl, "LayerManager.Metadata", AssignerRegularity.Overview, 0, 0, AssignerFunctionLocation.ButtonBar);
			}

			GroupManager.Instance.Assign(ApplicationViewControllerGroups.RootControlGroupId, ApplicationViewControllerGroups.RootFunctionGroupId);
			GroupManager.Instance.Assign(new ControlGroupId("StatusBarControls", AssignerRegularity.Status, 0, 0),
										 new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Overview, 0, 0));
		}
	}
}
