using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Functions
{
    /// <summary>
    /// A collection of selection functions that represents a selection group.
    /// </summary>
    public class SelectionGroup
    {
        private readonly Dictionary<int, SelectionItemFunction> _functions;

        private bool _allowNoSelection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of selection item.</param>
        /// <param name="count">Count of functions in group.</param>
        /// <param name="regularity">Regularity of functionIds.</param>
        /// <param name="regular">Base regular for functionIds.</param>
        /// <param name="defaultSelection">Which item is the default select (starts at 1).  If null, don't
        /// select any item.</param>
        /// <param name="baseColour">display colour for all level indicators</param>
        public SelectionGroup(string name, int count, AssignerRegularity regularity = AssignerRegularity.Index, int regular = 0, int? defaultSelection = null, LedColourType baseColour = LedColourType.Red)
        {
            // Items are keyed from 1 to count. Only the item whose key equals defaultSelection
            // starts lit. A defaultSelection outside that range leaves every item off, even when
            // AllowNoSelection is false.
            _functions = Enumerable.Range(1, count).
                ToDictionary(i => i, i => new SelectionItemFunction(new FunctionId(name, regularity, regular, i), (defaultSelection != null && defaultSelection.Value == i), OnSelectionRequested, baseColour));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regularity">Regularity for function IDs</param>
        /// <param name="regular">Base regular for function IDs</param>
        /// <param name="index">Index for function IDs</param>
        /// <param name="defaultSelection">Which item is the default select (starts at 1).  If null, don't
        /// select any item.</param>
        /// <param name="baseColour">display colour for all level indicators</param>
        /// <param name="names">Array of strings representing each name in the group.</param>
        public SelectionGroup(AssignerRegularity regularity = AssignerRegularity.Index, int regular = 0, int index = 0, int? defaultSelection = null, LedColourType baseColour = LedColourType.Red, params string[] names)
        {
            // Each name becomes its own FunctionId, and every item shares the same regular and
            // index. Duplicate names are not rejected here. An empty names array produces an empty
            // group.
            _functions = Enumerable.Range(1, names.Length).
                ToDictionary(i => i, i => new SelectionItemFunction(new FunctionId(names[i - 1], regularity, regular, index), (defaultSelection != null && defaultSelection.Value == i), OnSelectionRequested, baseColour));
        }

        /// <summary>
        /// Determines whether the selection group may have no item selected.  When false, one item
        /// always stays selected - For radio button groups of selection
        /// </summary>
        public bool AllowNoSelection
        {
            get { return _allowNoSelection; }
            set { _allowNoSelection = value; }
        }

        // Called when a SelectionItemFunction has been selected.
        // Deselect all other functions in the collection.
        private void OnSelectionRequested(SelectionItemFunction function, bool selected)
        {
            // If the function is already in this state, return.
            if (function.IsSelected == selected)
            {
                return;
            }

            // If we are trying to deselect the function, and we can't allow no selection, return.
            if (function.IsSelected && !AllowNoSelection)
            {
                return;
            }

            // Update all other functions - they disable, or the selected one enables.
            foreach (var ax in _functions.Values.Where(ax => ax != function))
            {
                ax.IsSelected = false;
            }

            function.IsSelected = selected;
        }

        // Private class derived from AssignerFunction representing one selectable item.
        // Used internally by SelectionGroup only.
        private class SelectionItemFunction : AssignerFunction
        {
            private readonly Action<SelectionItemFunction, bool> _onSelect;

            /// <summary>
            /// The LED starts on or off from the selected flag. The callback passes requests back
            /// to the group instead of changing state directly.
            /// </summary>
            public SelectionItemFunction
            (
                FunctionId functionId,
                bool selected,
                Action<SelectionItemFunction, bool> onSelect,
                LedColourType baseColour = LedColourType.Red
            )
                : base(functionId, DisplayAs.LED, selected ? LedValueEventArgs.On : LedValueEventArgs.Off, baseColour: baseColour)
            {
                _onSelect = onSelect;
            }

            private LedValueEventArgs LedValue
            {
                // Selection state is read back from the last value sent to the displays. This cast
                // assumes that value is always an LED value.
                get { return LastDisplayedValue as LedValueEventArgs; }
            }

            public bool IsSelected
            {
                get { return (LedValue.LedStatus == LedStatus.On); }
                set
                {
                    var status = (value ? LedStatus.On : LedStatus.Off);
                    // A value is sent only when the LED status actually changes, which avoids
                    // redundant display traffic.
                    if (LedValue.LedStatus != status)
                    {
                        SendToDisplays(value ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    }
                }
            }

            protected override void Input(ValueEventArgs e)
            {
                // Only accept switch events
                switch (e as SwitchValueEventArgs)
                {
                    case null:
                        return;
                    case SwitchValueEventArgs switchArgs:
                        {
                            switch (switchArgs.SwitchValue)
                            {
                                default:
                                    return;
                                case SwitchEventType.SwitchOn:
                                    // SwitchOn acts as a toggle: it asks to flip the current
                                    // state, and the group may refuse the request.
                                    _onSelect(this, !IsSelected);
                                    return;
                                case SwitchEventType.RisingEdge:
                                    // With edge events, a press selects and a release deselects.
                                    // An edge that matches the current state is ignored.
                                    if (!IsSelected)
                                    {
                                        _onSelect(this, true);
                                        return;
                                    }
                                    break;

                                case SwitchEventType.FallingEdge:
                                    if (IsSelected)
                                    {
                                        _onSelect(this, false);
                                        return;
                                    }
                                    break;

                                // SwitchOff and unlisted switch types are ignored.
                                case SwitchEventType.SwitchOff:
                                    return;
                            }

                            break;
                        }
                }
            }
        }
    }
}
