/*
 * Builds the view model for a dynamic EQ panel. The rack type sets the band count, and the graphs
 * are sized to match it. Side-chain listen switches are grouped into one multi-switch, and the
 * panel can carry eight paged controls. When a band raises BecomesSelected, it becomes
 * SelectedBand. That moves the handlers onto that band's static-gain and gain-range select LEDs.
 * Those LEDs decide which graph calculation SelectedBandGraphCalc exposes. LoadInScope loads every
 * scoped child first, then binds the switches this class owns directly by fixed control names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.ViewModels.Dynamics.DynamicEQ
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
	public class DynamicEQViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		public EffectsRackType EffectType => _effectType;
		/// <summary>
		/// This is the number of paged control slots. Their suffixes run from "0" to "7".
		/// </summary>
		public const int NumPagedControls = 8;

		private readonly MultiSwitchViewModel _perBandResetMultiSwitch;
		/// <summary>
		/// Holds each band's ScListen switch in band order, followed by the pre-EQ switch. That
		/// order decides which legend wins in ScListenSelectionChanged.
		/// </summary>
		private readonly LedSwitchAssignerControlViewModel[] _scListenSwitches;
		private readonly LedSwitchAssignerControlViewModel _ScListenPreEQ;
		private readonly LedSwitchAssignerControlViewModel _scListenCycle;
		private readonly MultiSwitchViewModel _scListenMultiSwitch;
	    /// <summary>
	    /// Starts empty, so no legend shows until a listen switch is lit.
	    /// </summary>
	    private string _selectedScListenLegend = "";
		private readonly DynamicEQGraphViewModel _belowThreshGraph;
		private readonly DynamicEQGraphViewModel _aboveThreshGraph;
		private readonly DynamicEQGraphViewModel _staticGainGraph;
		private readonly DynamicEQGraphViewModel _maxDynamicGainGraph;
		private readonly DynamicEQMeteredGraphViewModel _meteredGraph;
		private readonly LedSwitchAssignerControlViewModel _useExternalKey;
		private readonly LedSwitchAssignerControlViewModel _scSolo;
		private readonly LedSwitchAssignerControlViewModel _selectBandPage,
		                                                   _selectThresholdPage,
		                                                   _selectRangePage,
		                                                   _selectGainPage;

		private readonly ReadOnlyObservableCollection<PagedCtrlViewModel> _pagedCtrls;
		
		public MultiSwitchViewModel PerBandResetMultiSwitch => _perBandResetMultiSwitch;
		public LedSwitchAssignerControlViewModel ScListenPreEQ => _ScListenPreEQ;
		public LedSwitchAssignerControlViewModel ScListenCycle => _scListenCycle;
		public MultiSwitchViewModel ScListenMultiSwitch => _scListenMultiSwitch;
		public string SelectedScListenLegend
		{
			get { return _selectedScListenLegend; }
			set
			{
				if (_selectedScListenLegend != value)
				{
					_selectedScListenLegend = value;
					OnPropertyChanged("SelectedScListenLegend");
				}
			}
		}
		public DynamicEQGraphViewModel BelowThreshGraph => _belowThreshGraph;
		public DynamicEQGraphViewModel AboveThreshGraph => _aboveThreshGraph;
		public DynamicEQGraphViewModel StaticGainGraph => _staticGainGraph;
		public DynamicEQGraphViewModel MaxDynamicGainGraph => _maxDynamicGainGraph;
		public DynamicEQMeteredGraphViewModel MeteredGraph => _meteredGraph;
		public LedSwitchAssignerControlViewModel UseExternalKey => _useExternalKey;
		public LedSwitchAssignerControlViewModel ScSolo => _scSolo;
		public LedSwitchAssignerControlViewModel SelectBandPage => _selectBandPage;
		public LedSwitchAssignerControlViewModel SelectThresholdPage => _selectThresholdPage;
		public LedSwitchAssignerControlViewModel SelectRangePage => _selectRangePage;
		public LedSwitchAssignerControlViewModel SelectGainPage => _selectGainPage;
		//Band Select
		private readonly ReadOnlyObservableCollection<DynamicEQBandViewModel> _bands;
		public ReadOnlyObservableCollection<DynamicEQBandViewModel> Bands => _bands;


		public ReadOnlyObservableCollection<PagedCtrlViewModel> PagedCtrls => _pagedCtrls;

		private DynamicEQBandViewModel _selectedBand;
		public DynamicEQBandViewModel SelectedBand
		{
			get { return _selectedBand; }
			set
			{
				// Because of this guard, assigning the band that is already selected raises no
				// notification and leaves the handlers as they are.
				if (this._selectedBand != value)
				{
					// Unhook old
					if (_selectedBand != null)
					{
						// Handlers are removed from the old band, so its select LEDs stop changing
						// the graph once it is no longer selected.
						_selectedBand.EQ.StaticGain.SelectViewModel.BoolLedStateChanged -= StaticGainSelectChanged;
						_selectedBand.EQ.GainRange.SelectViewModel.BoolLedStateChanged -= GainRangeSelectChanged;
					}
					_selectedBand = value;
					// Hook new
					if (_selectedBand != null)
					{
						_selectedBand.EQ.StaticGain.SelectViewModel.BoolLedStateChanged += StaticGainSelectChanged;
						_selectedBand.EQ.GainRange.SelectViewModel.BoolLedStateChanged += GainRangeSelectChanged;
					}
					// Handle the new one
					UpdateSelectedBandGraph();
					// The graph calculation has already been recomputed for the new band when this
					// notification fires.
					OnPropertyChanged("SelectedBand");
				}
			}
		}

		/// <summary>
		/// Stays null while no band is selected, or while the selected band has neither of its gain
		/// select LEDs lit.
		/// </summary>
		private MultiEQGraphCalc _selectedBandGraphCalc = null;
		public MultiEQGraphCalc SelectedBandGraphCalc
		{
			get { return _selectedBandGraphCalc; }
			set
			{
				if (this._selectedBandGraphCalc != value)
				{
					_selectedBandGraphCalc = value;
					OnPropertyChanged("SelectedBandGraphCalc");
				}
			}
		}
		private readonly EffectsRackType _effectType;

		
		public DynamicEQViewModel(EffectsRackType type = EffectsRackType.Console, bool makeStringVms = false, bool makePagedCtrls = true, bool makeGainSelectionFns = false, bool stringVmsInputTextIncludesUnits = true)
		{
			int numBands;
			// Production gives 2 bands, Console gives 4, and any other type gives 1. For example,
			// Console creates bands 1 to 4 and sizes every graph for 4.
			if (type == EffectsRackType.Production)
				numBands = 2;
			else if (type == EffectsRackType.Console)
				numBands = 4;
			else
				numBands = 1;
			
			this._effectType = type;

			if (makeGainSelectionFns)
			{
				new DynamicEQGainSelectionFunctions(type);
			}

			// Band instances are numbered from 1, not 0.
			Func<int, DynamicEQBandViewModel> resolveTreeNodeFn = instance => new DynamicEQBandViewModel(instance, makeStringVms, stringVmsInputTextIncludesUnits);
			
			var bandsEnumerable = Enumerable.Range(1, numBands).Select(resolveTreeNodeFn);
			this._bands = bandsEnumerable.BuildReadOnlyObservableCollection();
			AddChildren(Bands);

			// Created before the switch array because the array appends it after the band
			// switches. It is also added as a child below.
			this._ScListenPreEQ = new LedSwitchAssignerControlViewModel();
			// For Console this makes 5 entries: 4 band switches followed by the pre-EQ switch.
			this._scListenSwitches = Bands.Select(x => x.ScListen).Concat(new[] { ScListenPreEQ }).ToArray();

			// The reset multi-switch groups each band's Reset control.
			AddChildren(new ViewModel[]{this._perBandResetMultiSwitch = new MultiSwitchViewModel(Bands.Select(x => x.Reset)),
				           ScListenPreEQ,
				           this._scListenCycle = new LedSwitchAssignerControlViewModel(),
				           this._scListenMultiSwitch = new MultiSwitchViewModel(_scListenSwitches),
				           this._belowThreshGraph = new DynamicEQGraphViewModel(numBands, "BelowThresh."),
				           this._aboveThreshGraph = new DynamicEQGraphViewModel(numBands, "AboveThresh."),
				           this._staticGainGraph = new DynamicEQGraphViewModel(numBands, "StaticGain."),
				           this._maxDynamicGainGraph = new DynamicEQGraphViewModel(numBands, "MaxDynamicGain."),
				           this._meteredGraph = new DynamicEQMeteredGraphViewModel(numBands),
				           this._useExternalKey = new LedSwitchAssignerControlViewModel(),
				           this._scSolo = new LedSwitchAssignerControlViewModel(),
				           this._selectBandPage = new LedSwitchAssignerControlViewModel(),
				           this._selectThresholdPage = new LedSwitchAssignerControlViewModel(),
				           this._selectRangePage = new LedSwitchAssignerControlViewModel(),
				           this._selectGainPage = new LedSwitchAssignerControlViewModel()});

			// The suffix is the slot index as text, so the slots are named "0" to "7".
			Func<int, PagedCtrlViewModel> pagedCtrlVmFn = i => new PagedCtrlViewModel(i.ToString());
			// When makePagedCtrls is false, _pagedCtrls stays null, and so does PagedCtrls.
			if (makePagedCtrls)
			{
				this._pagedCtrls = Enumerable.Range(0, NumPagedControls).Select(pagedCtrlVmFn).BuildReadOnlyObservableCollection();
				AddChildren(PagedCtrls);
			}
			// Every band shares one handler, which switches the selection to whichever band raised
			// the event.
			foreach (var band in Bands)
			{
				band.BecomesSelected += new EventHandler(DBandVmSelectionChanged);
			}
			// Any listen switch changing state makes the legend be recomputed from all of them.
			foreach (var selectVm in _scListenSwitches)
			{
				selectVm.BoolLedStateChanged += new EventHandler(ScListenSelectionChanged);
			}
		}

		private void ScListenSelectionChanged(object sender = null, EventArgs e = null)
		{
			// Takes the first lit switch in array order, so a lit band switch wins over the pre-EQ
			// switch. The result is an empty string if none is lit or the lit switch has a null
			// legend.
			SelectedScListenLegend = this._scListenSwitches.FirstOrDefault((vm) => vm.BoolLedState)?.LongFunctionLegend ?? "";
		}
		private void DBandVmSelectionChanged(object sender = null, EventArgs e = null)
		{
			// Senders that are not bands are ignored, so the selection stays as it was.
			var b = sender as DynamicEQBandViewModel;
			if (b != null)
				SelectedBand = b;
		}
		private void StaticGainSelectChanged(object sender = null, EventArgs e = null)
		{
			UpdateSelectedBandGraph();
		}
		private void GainRangeSelectChanged(object sender = null, EventArgs e = null)
		{
			UpdateSelectedBandGraph();
		}

		/// <summary>
		/// Static gain takes precedence: if both LEDs are lit, the static gain graph is used. If
		/// only gain range is lit, the max dynamic gain graph is used. If neither is lit, the
		/// result is null.
		/// </summary>
		private void UpdateSelectedBandGraph()
		{
			if (SelectedBand == null)
			{
				SelectedBandGraphCalc = null;
				return;
			}
			SelectedBandGraphCalc = SelectedBand.EQ.StaticGain.SelectViewModel.BoolLedState ? StaticGainGraph.GraphCalc :
									SelectedBand.EQ.GainRange.SelectViewModel.BoolLedState ? MaxDynamicGainGraph.GraphCalc :
																	null;
		}
		public virtual void LoadInScope(AssignerScope scope)
		{
			// Load all the children
			LoadAllScopedChildren(scope);

			// Runs after the children are loaded. It binds the eight directly owned switches under
			// names that match their property names.
			scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{ScListenPreEQ, "ScListenPreEQ"},
				{ScListenCycle, "ScListenCycle"},
				{UseExternalKey, "UseExternalKey"},
				{ScSolo, "ScSolo"},
				{SelectBandPage, "SelectBandPage"},
				{SelectThresholdPage, "SelectThresholdPage"},
				{SelectRangePage, "SelectRangePage"},
				{SelectGainPage, "SelectGainPage"},
			});
		}

		/// <summary>
		/// One paged slot pairs a selectable real control with its value string. Both are bound
		/// under names that end in the slot's suffix.
		/// </summary>
		public class PagedCtrlViewModel : ContainerViewModel, ILoadsInAssignerScope
		{
			private readonly string _ctrlSuffix;
			private readonly SelectableRealAssignerControlData _selectableData;
			private readonly ValueDisplayStringViewModel _valueStr;

			public SelectableRealAssignerControlData SelectableData => _selectableData;
			public ValueDisplayStringViewModel ValueStr => _valueStr;

			public PagedCtrlViewModel(string ctrlSuffix)
			{
				this._ctrlSuffix = ctrlSuffix;
				AddChildren(_selectableData = new SelectableRealAssignerControlData(), _valueStr = new ValueDisplayStringViewModel());
			}

			public void LoadInScope(AssignerScope assignerScope)
			{
				// For example, suffix "3" binds "PagedCtrl3" and "PagedCtrlValueStr3".
				assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{SelectableData, "PagedCtrl" + _ctrlSuffix},
					{ValueStr, "PagedCtrlValueStr" + _ctrlSuffix},
				});
			}
		}
	}
}
