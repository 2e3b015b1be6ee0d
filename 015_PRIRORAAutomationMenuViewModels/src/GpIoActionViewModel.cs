/*
 * Models the twelve general purpose lines of one automation action as numbered items.
 * GpIoActionViewModel creates input or output items depending on isInput. It copies per-line state
 * and routing flags into them from the matching actions list view model, with array index 0 going
 * to item 1.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    #region GpI

    /// <summary>
    /// Input line item that adds a Gpi state, starting at Unconfigured until an update copies a
    /// real one.
    /// </summary>
    public class GpInputActionItemViewModel : GpIoActionItemViewModel
    {
        private Gpi.State m_state;

        public GpInputActionItemViewModel(int number) : base(number)
        {
            State = Gpi.State.Unconfigured;
        }

        /// <summary>
        /// The setter raises State on every assignment, including an unchanged value.
        /// </summary>
        public Gpi.State State
        {
            get { return m_state; }
            set
            {
                m_state = value; OnPropertyChanged("State");
            }
        }
    }

    #endregion

    #region GpO

    /// <summary>
    /// Output line item that holds a Gpo state, starting at Unconfigured.
    /// </summary>
    public class GpOutputActionItemViewModel : GpIoActionItemViewModel
    {
        private Gpo.State m_state;

        public GpOutputActionItemViewModel(int number) : base(number)
        {
            State = Gpo.State.Unconfigured;
        }

        public Gpo.State State
        {
            get { return m_state; }
            set
            {
                m_state = value; OnPropertyChanged("State");
            }
        }
    }

    #endregion


    #region GpIo

    /// <summary>
    /// Shared part of both item kinds: a one-based line number fixed at construction and a routing
    /// flag that starts false.
    /// </summary>
    public class GpIoActionItemViewModel : UIFramework.ViewModel
    {
        private bool m_routeIn;
        private int m_number;

        public GpIoActionItemViewModel(int number)
        {
            RouteIn = false;
            Number = number;
        }

        public bool RouteIn
        {
            get { return m_routeIn; }
            set
            {
                m_routeIn = value;
                OnPropertyChanged("RouteIn");
            }
        }

        public int Number
        {
            get { return m_number; }
            private set { m_number = value; }
        }
    }

    #endregion


    public class GpIoActionViewModel : IoActionViewModel
    {
        private ObservableCollection<GpIoActionItemViewModel> m_items; 

        /// <summary>
        /// Items are numbered 1 to Count. Only the subclass matching isInput is created, so the
        /// casts in the update methods succeed for every item.
        /// </summary>
        public GpIoActionViewModel(bool isInput) : base(isInput)
        {
            if(isInput)
                Items = new ObservableCollection<GpIoActionItemViewModel>(Enumerable.Range(1, Count).Select(n => new GpInputActionItemViewModel(n)));
            else
                Items = new ObservableCollection<GpIoActionItemViewModel>(Enumerable.Range(1, Count).Select(n => new GpOutputActionItemViewModel(n)));
        }

        public ObservableCollection<GpIoActionItemViewModel> Items
        {
            get { return m_items; }
            private set { m_items = value; }
        }

        /// <summary>
        /// Fixed at twelve, and used both for the item list and for the loops over the mode and
        /// flag arrays, so those arrays need at least twelve entries.
        /// </summary>
        public int Count
        {
            get { return 12; }
        }

        /// <summary>
        /// Only an input action takes data from the input list. Array index i updates the item
        /// numbered i + 1.
        /// </summary>
        public override void UpdateFromInputActionsListViewModel(AutomationInputActionsListViewModel inputActionVm)
        {
            if (IsInput)
            {
                for (int i = 0; i < Count; ++i)
                {
                    var item = Items[i] as GpInputActionItemViewModel;
                    if (item != null)
                    {
                        item.State = inputActionVm.SelectedActionGpiMode[i];
                        item.RouteIn = inputActionVm.SelectedActionGpiInOut[i];
                    }
                }
            }
        }

        /// <summary>
        /// For an output action, routing flags are read from the output list's
        /// SelectedActionGpiInOut.
        /// </summary>
        public override void UpdateFromOutputActionsListViewModel(AutomationOutputActionsListViewModel outputActionVm)
        {
            if (!IsInput)
            {
                for (int i = 0; i < Count; ++i)
                {
                    var item = Items[i] as GpOutputActionItemViewModel;
                    if (item != null)
                    {
                        item.State = outputActionVm.SelectedActionGpoMode[i];
                        item.RouteIn = outputActionVm.SelectedActionGpiInOut[i];
                    }
                }
            }
        }

    }
}
