/*
 * Wraps one processing-order element for a reorderable list, keeping its display name and whether
 * it is the first or the second fader. Element, name and fader flags are fixed in the constructor
 * and have private setters. CanReorder and MovedOutOfMainPath are the only values the view can
 * change, and they notify it.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
	public class ReorderableProcessingElementViewModel : ViewModel
	{
        public ReorderableProcessingElementViewModel(ProcessingOrderElement element)
        {
            Element = element;
            // The name is taken once here and does not follow later changes to the element's
            // display text.
            Name = element.DisplayName();
            // The two fader flags are computed once from the element, which cannot be changed
            // after construction.
            IsFaderElement = Element == ProcessingOrderElement.Fader;
            IsFader2Element = Element == ProcessingOrderElement.Fader2;
        }

        bool _canReorder;
		public bool CanReorder
        {
            get { return _canReorder; }
            set
            {
                // Notifies only on a real change.
                if (value == _canReorder)
                    return;

                _canReorder = value;
                OnPropertyChanged("CanReorder");
            }
        }

        string _name;
		public string Name
        {
            get { return _name; }
            private set => _name = value;
        }

        ProcessingOrderElement _element;
		public ProcessingOrderElement Element
        {
            get { return _element; }
            private set => _element = value;
        }

        bool _isFaderElement;
		public bool IsFaderElement
        {
            get { return _isFaderElement; }
            private set => _isFaderElement = value;
        }

        bool _isFader2Element;
		public bool IsFader2Element
        {
            get { return _isFader2Element; }
            private set => _isFader2Element = value;
        }

        bool _movedOutOfMainPath;
		public bool MovedOutOfMainPath
        {
            get
            {
                return _movedOutOfMainPath;
            }
            // Unlike CanReorder, this notifies on every set, including when the value is the same.
            set
            {
                _movedOutOfMainPath = value;
                OnPropertyChanged("MovedOutOfMainPath");
            }
        }
	}
}
