/*
 * Builds the editable model of one meter-bridge screen: a fixed 4 by 16 grid of slot view models
 * plus a separate focus slot, made from the slot configurations the screen was given. Every cell
 * gets a view model whether or not a configuration exists for it. SetRowAndColumnSpans lets one
 * slot grow over or shrink back from its neighbours, and records in each slot's SlotsHiddenByThis
 * set the cells it covers so they can be given back later. SpanRange turns a start cell and a
 * signed span into an inclusive index range for those tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MeterBridgeConfigBayViewModel : ViewModel, IProvidesMeterBridgeBay, IProvidesMeterBridgeSection
    {
        /// <summary>
        /// CreateSlotViewModels always produces 4 * 16 = 64 slot view models in row-major order, so
        /// the slot at row r and column c sits at index r * 16 + c.
        /// </summary>
        private const int MaxRows = 4;
        private const int MaxColumns = 16;

        private readonly string title;
        private ReadOnlyObservableCollection<MeterSlotConfigViewModel> meterSlotViewModels;
        private MeterSlotConfigViewModel focusSlotViewModel;

        public MeterBridgeConfigBayViewModel(int screenNumber, SlotConfig[] meterConfigSlots, AssignerRegularity focusMeterRegularity, int focusMeterRegular)
        {
            title = "Screen " + screenNumber;
            FocusConfigSlot = new PathMeterSlotConfig
            {
                SourceRegularity = focusMeterRegularity,
                SourceRegular = focusMeterRegular,
            };

            CreateSlotViewModels(meterConfigSlots);
        }

        public string Title => title;

        public PathMeterSlotConfig FocusConfigSlot { get; }

        public ReadOnlyObservableCollection<MeterSlotConfigViewModel> MeterSlotViewModels
        {
            get => meterSlotViewModels;
            set
            {
                meterSlotViewModels = value;
                OnPropertyChanged(nameof(MeterSlotViewModels));
            }
        }

        public MeterSlotConfigViewModel FocusSlotViewModel
        {
            get => focusSlotViewModel;
            set
            {
                focusSlotViewModel = value;
                OnPropertyChanged(nameof(FocusSlotViewModel));
            }
        }

        /// <summary>
        /// Each cell uses the first configuration with matching Row and Column, so later duplicates
        /// for that cell are ignored and configurations outside the grid are never picked up. A
        /// null or empty array, or a configuration of another type, makes the cell fall back to a
        /// new PathMeterSlotConfig(row, col, 1, 1).
        /// </summary>
        private void CreateSlotViewModels(SlotConfig[] meterConfigSlots)
        {
            var meterSlots = new ObservableCollection<MeterSlotConfigViewModel>();

            var bHasScreenConfigSlots = (meterConfigSlots != null) && meterConfigSlots.Any();

            for (var row = 0; row < MaxRows; row++)
            {
                for (var col = 0; col < MaxColumns; col++)
                {
                    SlotConfig meterSlot = null;
                    if (bHasScreenConfigSlots)
                    {
                        meterSlot = meterConfigSlots.FirstOrDefault(m => m.Row == row && m.Column == col);
                    }

                    if (meterSlot is PathMeterSlotConfig network)
                    {
                        meterSlots.Add(new MeterSlotConfigViewModel(network, this));
                    }
                    else if (meterSlot is FxSlotConfig fx)
                    {
                        meterSlots.Add(new MeterSlotConfigViewModel(fx, this));
                    }
                    else
                    {
                        meterSlots.Add(new MeterSlotConfigViewModel(new PathMeterSlotConfig(row, col, 1, 1), this));
                    }
                }
            }

            MeterSlotViewModels = new ReadOnlyObservableCollection<MeterSlotConfigViewModel>(meterSlots);

            // The focus slot wraps a fresh PathMeterSlotConfig with the two source values copied,
            // not FocusConfigSlot itself.
            FocusSlotViewModel = new MeterSlotConfigViewModel(new PathMeterSlotConfig
            {
                SourceRegularity = FocusConfigSlot.SourceRegularity,
                SourceRegular = FocusConfigSlot.SourceRegular,
            }, this);
        }

        /// <summary>
        /// Works in three passes: take over or collapse the other slots the new rectangle touches,
        /// give back cells in the old rectangle but not the new one, and only then store the new
        /// spans. The old rectangle is read from the current spans, so storing the new spans
        /// earlier would make both rectangles equal and release nothing. A null slot is ignored.
        /// </summary>
        public void SetRowAndColumnSpans(MeterSlotConfigViewModel meterSlotConfigVm, SpanDisplayItem newSpans)
        {
            if (meterSlotConfigVm != null)
            {
                // create storage for new hidden
                meterSlotConfigVm.SlotsHiddenByThis = new HashSet<MeterSlotConfigViewModel>();

                if (!meterSlotConfigVm.IsVisible)
                {
                    return;
                }

                // Example: a slot at row 1, column 3 given ColumnSpan 2 and RowSpan 2 covers
                // columns 3..4 and rows 1..2, so the three other slots in those cells are taken
                // over below.
                var newColSpan = new SpanRange(meterSlotConfigVm.Column, newSpans.ColumnSpan);
                var newRowSpan = new SpanRange(meterSlotConfigVm.Row, newSpans.RowSpan);

                // hide our current model and all what's hidden by it
                // unhide everything hidden by us
                foreach (var slotViewModel in MeterSlotViewModels)
                {
                    if (slotViewModel != meterSlotConfigVm)
                    {
                        // A slot inside the new rectangle first makes visible whatever it was
                        // covering, so those cells are not left hidden under a slot that is itself
                        // being absorbed.
                        if (newColSpan.Contains(slotViewModel.Column) && newRowSpan.Contains(slotViewModel.Row))
                        {
                            // we're going to hide it
                            // first undo all previous changes it has made by taking back...                            
                            foreach (var item in slotViewModel.SlotsHiddenByThis.ToArray())
                            {
                                item.IsVisible = true;
                                slotViewModel.SlotsHiddenByThis.Remove(item);
                            }
                            meterSlotConfigVm.SlotsHiddenByThis.Add(slotViewModel); // register the fact that it is hidden by us
                            slotViewModel.ResetToDefault();
                        }
                        else if (!newSpans.Equals(SpanDisplayItem.Default))
                        {
                            // if it is hidden and isn't hidden anymore..
                            if (!new SpanDisplayItem(slotViewModel.ColumnSpan, slotViewModel.RowSpan).Equals(SpanDisplayItem.Default))
                            {
                                if (newRowSpan.Overlaps(new SpanRange(slotViewModel.Row, slotViewModel.RowSpan)) && newColSpan.Overlaps(new SpanRange(slotViewModel.Column, slotViewModel.ColumnSpan)))
                                {
                                    if (slotViewModel.CurrentSlotType == MeterSlotType.Fx)
                                    {
                                        slotViewModel.ResetSlotType();
                                    }
                                    slotViewModel.SetRowAndColumnSpans(SpanDisplayItem.Default);
                                }
                            }
                        }
                    }
                }

                // show everything that it belongs to...i.e. show the empty slots that IT is hiding

                // location of model to change
                var changeModelRowSpans = new SpanRange(meterSlotConfigVm.Row, meterSlotConfigVm.RowSpan);
                var changeModelColSpans = new SpanRange(meterSlotConfigVm.Column, meterSlotConfigVm.ColumnSpan);

                foreach (var slotViewModel in MeterSlotViewModels)
                {
                    // The changed slot is always in both rectangles, because a SpanRange always
                    // contains its start, so it is never touched here. Example: ColumnSpan 3 to 1
                    // at column 5 releases columns 6 and 7.
                    var isInOldSpan = changeModelColSpans.Contains(slotViewModel.Column) && changeModelRowSpans.Contains(slotViewModel.Row);
                    var isInNewSpan = newColSpan.Contains(slotViewModel.Column) && newRowSpan.Contains(slotViewModel.Row);
                    if (isInOldSpan && !isInNewSpan)
                    {
                        // get the slots that are in the span of the model and not in the new spans..
                        // and make them visible again
                        meterSlotConfigVm.SlotsHiddenByThis.Remove(slotViewModel);
                        slotViewModel.IsVisible = true;
                    }
                }

                // finally change our own spans
                meterSlotConfigVm.ColumnSpan = newSpans.ColumnSpan;
                meterSlotConfigVm.RowSpan = newSpans.RowSpan;
            }
        }

        /// <summary>
        /// A negative span counts backwards: start 5, span -3 gives end 5 + (-1 * 2) = 3, so the
        /// range is 3..5; start 5, span 3 gives 5..7.
        /// </summary>
        private class SpanRange
        {
            private readonly int min;
            private readonly int max;

            public SpanRange(int spanStart, int span)
            {
                var absSpan = Math.Abs(span);
                PriroraAssert.Assert(absSpan > 0, "absSpan > 0");
                var spanEnd = spanStart + (Math.Sign(span) * (absSpan - 1));
                min = Math.Min(spanStart, spanEnd);
                max = Math.Max(spanStart, spanEnd);
            }

            private int Min => min;
            private int Max => max;

            public bool Contains(int val)
            {
                return Min <= val && val <= Max;
            }

            /// <summary>
            /// True when the inclusive ranges share a value, found by testing each integer of the
            /// other range: 2..4 and 4..6 overlap at 4, 2..3 and 4..6 do not.
            /// </summary>
            public bool Overlaps(SpanRange otherSpan)
            {
                foreach (var testValue in Enumerable.Range(otherSpan.Min, otherSpan.Max - otherSpan.Min + 1))
                {
                    if (Contains(testValue))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
