/*
 * Holds a path's processing order as a list of reorderable element view models and turns
 * drag-and-drop moves into a new order sent to the assigner. Incoming display values replace the
 * stored order and the set of elements moved out of the main path. Invalid output resets both to
 * shared empty defaults. Each refresh rebuilds every element view model and raises
 * RefreshDragDropGroupEvent before the ProcessElements change notification. Reordering is locked
 * while the bay is locked or input is invalid. ReOrderProcessingElements leaves the local list
 * unchanged and only sends the new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    public class PathProcessingOrderViewModel : AssignerControlViewModel
    {
        #region Events
        public event EventHandler RefreshDragDropGroupEvent;
        #endregion

        #region Fields
        private bool _isBayLocked;
        private bool _inputInvalid;
        private bool _lockProcessOrder;
        /// <summary>
        /// Replaced as a whole on display or reset and never edited in place;
        /// ReOrderProcessingElements copies it before changing the order.
        /// </summary>
        private List<ProcessingOrderElement> _processOrder = new List<ProcessingOrderElement>();
        private HashSet<ProcessingOrderElement> _movedElements = new HashSet<ProcessingOrderElement>();

        /// <summary>
        /// Shared empty instances assigned when output is invalid; this class only assigns them and
        /// never adds to them.
        /// </summary>
        private static readonly List<ProcessingOrderElement> s_defaultOrder = new List<ProcessingOrderElement>();
        private static readonly HashSet<ProcessingOrderElement> s_defaultMovedElements = new HashSet<ProcessingOrderElement>();

        /// <summary>
        /// Rebuilt from scratch by Update, so lock flags set on old items do not carry over except
        /// through _lockProcessOrder.
        /// </summary>
        private List<ReorderableProcessingElementViewModel> _processingElems;
        #endregion

        #region Constructor
        public PathProcessingOrderViewModel()
        {
            _processingElems = new List<ReorderableProcessingElementViewModel>();
            InputValidityChanged += this.InputValidityChanged_EventHandler;
        }
        #endregion

        #region Properties

        public IEnumerable<ReorderableProcessingElementViewModel> ProcessElements => _processingElems;

        #endregion

        #region IOasisDataViewModel Overrides
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Any output state other than Valid clears the order and the moved set, then refreshes
            // the elements at once.
            if (e.OutputValid != OutputValidity.Valid)
            {
                _processOrder = s_defaultOrder;
                _movedElements = s_defaultMovedElements;
                Update();
            }
        }
        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Display values are ignored while output is not valid.
            if (OutputValid == OutputValidity.Valid)
            {
                // Other value types still cause a rebuild from the order already stored.
                if (e is ProcessingOrderDisplayValueEventArgs procEvt)
                {
                    // The order is copied into a new list, while the moved-elements set is kept as
                    // received.
                    var order = new List<ProcessingOrderElement>(procEvt.ProcessingOrder);
                    _processOrder = order;
                    var movedElems = procEvt.MovedElements;
                    _movedElements = movedElems;
                }
                Update();
            }
        }
        #endregion

        #region Public Methods
        public void SetBayLockState(bool isBayLocked)
        {
            _isBayLocked = isBayLocked;
            SetEnabledState();
        }
        #endregion

        #region Private Methods
        private void SetEnabledState()
        {
            // Either reason alone locks reordering; existing items are updated here, and Update
            // reads the same flag for new ones.
            _lockProcessOrder = _isBayLocked || _inputInvalid;
            foreach (var procElem in _processingElems)
                procElem.CanReorder = !_lockProcessOrder;
        }

        private void Update()
        {
            var elems = new List<ReorderableProcessingElementViewModel>();
            // MovedOutOfMainPath marks elements found in the set received with the display value.
            foreach (var processOrderElem in _processOrder)
            {
                var vm = new ReorderableProcessingElementViewModel(processOrderElem)
                {
                    CanReorder = !this._lockProcessOrder,
                    MovedOutOfMainPath = _movedElements.Contains(processOrderElem)
                };
                elems.Add(vm);
            }
            _processingElems = elems;
            // The drag-drop group refresh is raised before the property change for the new list.
            this.RefreshDragDropGroupEvent?.Invoke(this, EventArgs.Empty);
            this.OnPropertyChanged("ProcessElements");
        }
        #endregion

        #region Public Methods

        public bool ValidProcessingElementsForReOrder(ProcessingOrderElement elemToMove, ProcessingOrderElement insertPoint)
        {
            // Rejects NoSetting on either side, elements missing from the current order, and
            // moving an element onto itself.
            return elemToMove != ProcessingOrderElement.NoSetting &&
                insertPoint != ProcessingOrderElement.NoSetting &&
                _processOrder.Contains(elemToMove) &&
                _processOrder.Contains(insertPoint) &&
                elemToMove != insertPoint;
        }

        public void ReOrderProcessingElements(ProcessingOrderElement srcElem, ProcessingOrderElement destElem)
        {
            try
            {
                var newOrder = new List<ProcessingOrderElement>(_processOrder);

                // The target index is read before removal. For [A,B,C,D], moving A onto C gives
                // index 2, and removing A then inserting gives [B,C,A,D]; moving D onto B gives
                // [A,D,B,C].
                var insertionIndex = newOrder.IndexOf(destElem);
                var srcElemIndex = newOrder.IndexOf(srcElem);
                if (srcElemIndex >= 0 && insertionIndex >= 0 && insertionIndex != srcElemIndex)
                {
                    newOrder.Remove(srcElem);
                    newOrder.Insert(insertionIndex, srcElem);
                    this.EventAssignerControl?.Send(new ProcessingOrderValueEventArgs(newOrder));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged instead of being thrown back to the drag-drop caller.
                AssignerControlBuilderViewModel.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReOrderProcessingElements failed: {0}",ex);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Update the reorder lock when input validity changes
        /// </summary>
        private void InputValidityChanged_EventHandler(object sender, System.EventArgs e)
        {
            _inputInvalid = this.InputValid != InputValidity.Valid;
            SetEnabledState();
        }
        #endregion
    }
}
