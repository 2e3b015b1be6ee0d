/*
 * Holds the settings of one slot on a meter bridge grid: its row, column and spans, its
 * visibility, whether it shows a path or an effects rack slot, and a set of slots it hides. A slot
 * is built from either a path config or an FX config. Both routes pass through a private
 * constructor that copies the grid placement, then create both a PathViewModel and an FxViewModel
 * and mark which one is current. The Set methods switch between path and FX by resetting the other
 * view model. Span changes go to the owning bay view model through SetRowAndColumnSpans.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UIFramework;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.FX;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration.Path;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MeterSlotConfigViewModel : ViewModel
    {
        private const MeterSlotType DefaultSlotType = MeterSlotType.Path;

        private int _row;
        private int _column;
        private int _rowSpan;
        private int _columnSpan;
        private SpanDisplayItem _selectedSpanItem;
        /// <summary>
        /// The private constructor starts this as an empty set. Replacing it raises a notification,
        /// but adding to or removing from it does not.
        /// </summary>
        private HashSet<MeterSlotConfigViewModel> _slotsHiddenByThis;
        private MeterSlotType _currentSlotType = MeterSlotType.Path;
        private FxViewModel _fxVm;
        private PathViewModel _pathVm;
        private readonly MeterBridgeConfigBayViewModel _bayVm;
        private bool _isVisible = true;

        public MeterSlotType CurrentSlotType
        {
            get
            {
                return _currentSlotType;
            }
            private set
            {
                _currentSlotType = value;
                OnPropertyChanged("CurrentSlotType");
            }
        }

        public SpanDisplayItem SelectedSpanItem
        {
            get
            {
                return _selectedSpanItem;
            }
            set
            {
                _selectedSpanItem = value;
                OnPropertyChanged("SelectedSpanItem");
            }
        }

        public MeterBridgeConfigBayViewModel BayVm
        {
            get
            {
                return _bayVm;
            }
        }

        public int Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                OnPropertyChanged("Row");
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }

        public int RowSpan
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                _rowSpan = value;
                OnPropertyChanged("RowSpan");
                // Each span setter rebuilds SelectedSpanItem from both spans, column span first.
                // Setting RowSpan 2 and then ColumnSpan 3 from zero gives (0, 2) and then (3, 2).
                SelectedSpanItem =  new SpanDisplayItem (_columnSpan, _rowSpan);
            }
        }

        public int ColumnSpan
        {
            get
            {
                return _columnSpan;
            }
            set
            {
                _columnSpan = value;
                OnPropertyChanged("ColumnSpan");
                SelectedSpanItem = new SpanDisplayItem(ColumnSpan, _rowSpan);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        public HashSet<MeterSlotConfigViewModel> SlotsHiddenByThis
        {
            get
            {
                return _slotsHiddenByThis;
            }
            set
            {
                _slotsHiddenByThis = value;
                OnPropertyChanged("SlotsHiddenByThis");
            }
        }

        public FxViewModel FxVm
        {
            get
            {
                return _fxVm;
            }
            private set
            {
                _fxVm = value;
                OnPropertyChanged("FxVm");
            }
        }

        public PathViewModel PathVm
        {
            get
            {
                return _pathVm;
            }
            private set
            {
                _pathVm = value;
                OnPropertyChanged("PathVm");
            }
        }

        /// <summary>
        /// The cast picks the private constructor. The path view model takes the config's source
        /// regularity and regular, and the FX view model is left with no rack slot and no
        /// subscription.
        /// </summary>
        public MeterSlotConfigViewModel(PathMeterSlotConfig pathSlotConfig, MeterBridgeConfigBayViewModel vm)
            : this((SlotConfig)pathSlotConfig, vm)
        {
            PathVm = new PathViewModel(pathSlotConfig.SourceRegularity, pathSlotConfig.SourceRegular);
            FxVm = new FxViewModel();
            CurrentSlotType = MeterSlotType.Path;
        }

        /// <summary>
        /// The FX view model takes the config's rack slot and so starts following that slot's name;
        /// the path view model starts at its None default.
        /// </summary>
        public MeterSlotConfigViewModel(FxSlotConfig fxSlotConfig, MeterBridgeConfigBayViewModel vm)
            : this((SlotConfig)fxSlotConfig, vm)
        {
            FxVm = new FxViewModel(fxSlotConfig.RackSlot);
            PathVm = new PathViewModel();
            CurrentSlotType = MeterSlotType.Fx;
        }

        /// <summary>
        /// Copies grid placement only and creates no path or FX view model, so the public
        /// constructors must set both before any Set or Reset method runs.
        /// </summary>
        private MeterSlotConfigViewModel(SlotConfig slotConfig, MeterBridgeConfigBayViewModel vm)
        {
            Row = slotConfig.Row;
            Column = slotConfig.Column;
            RowSpan = slotConfig.RowSpan;
            ColumnSpan = slotConfig.ColumnSpan;
            SlotsHiddenByThis = new HashSet<MeterSlotConfigViewModel>();
            // The bay is stored after the span setters run; those setters do not use it.
            _bayVm = vm;
        }

        /// <summary>
        /// Re-applies the current span item, which also passes it to the bay again.
        /// </summary>
        public void UpdateRowAndColumnSpans()
        {
            SetRowAndColumnSpans(SelectedSpanItem);
        }

        public void SetRowAndColumnSpans(SpanDisplayItem spans)
        {
            SelectedSpanItem = spans;
            // Only SelectedSpanItem changes here, before the bay is told; RowSpan and ColumnSpan
            // keep their values unless the bay sets them.
            BayVm.SetRowAndColumnSpans(this, spans);
        }

        public void SetPathRegular(int pathNumber)
        {
            PathVm.Regular = pathNumber;
            // Switching to a path clears the FX text and unsubscribes it from renames.
            FxVm.ResetToDefault();
            CurrentSlotType = MeterSlotType.Path;
        }

        public void SetPathType(AssignerRegularity regularity)
        {
            PathVm.ChangeRegularity(regularity);
            FxVm.ResetToDefault();
            CurrentSlotType = MeterSlotType.Path;
        }

        public void SetRackSlot(int rackSlot)
        {
            // The path goes back to None, and setting the rack slot subscribes the FX view model
            // to renames for that slot.
            PathVm.ResetToDefault();
            FxVm.RackSlot = rackSlot;
            CurrentSlotType = MeterSlotType.Fx;
        }

        public void ResetSlotType()
        {
            CurrentSlotType = MeterSlotType.Path;
        }	

        public void ResetToDefault()
        {
            ResetSlotType();
            // Sets the path to None at its minimum regular and also resets the FX view model.
            SetPathType(AssignerRegularity.FixedSupported_None);
            // Both span setters rebuild SelectedSpanItem, which ends as (1, 1), and the slot is
            // left as a hidden one-by-one path slot.
            ColumnSpan = 1;
            RowSpan = 1;
            IsVisible = false;
        }
    }
}
