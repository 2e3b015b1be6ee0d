/*
 * Serves as the base for the global store and recall filter grids. HandleDisplay turns an incoming
 * snapshot filter event into StoreData and RecallData rows. To change one cell, a caller uses
 * SetCommand, which saves the row and column in fields and then calls the virtual
 * SetGlobalCommand. A subclass sets Store or Recall there and executes the matching command, whose
 * handler builds a set-global event from those fields and sends it through EventAssignerControl.
 * Because values pass through shared fields, the order row and column, then flag, then send must
 * hold.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.CueAutomation
{
    public class GlobalFilterViewModel : AssignerControlViewModel
    {
        private List<DataPerAssignerRegularity> _storeData;
        private List<DataPerAssignerRegularity> _recallData;
        private AssignerRegularity _row;
        private AutoSection _column;
        /// <summary>
        /// These flags carry the value to send; subclasses set one just before executing the
        /// command that reads it.
        /// </summary>
        protected bool Store;
        protected bool Recall;
        private ICommand _setGlobalStoreCommand;
        private ICommand _setGlobalRecallCommand;

        public GlobalFilterViewModel()
        {
            _storeData = null;
            _recallData = null;
            SetGlobalStoreCommand =
                new global::AttachedCommandBehavior.SimpleCommand
                {
                    ExecuteDelegate = FilterByColumnOrChannel
                };
            SetGlobalRecallCommand =
                new global::AttachedCommandBehavior.SimpleCommand
                {
                    ExecuteDelegate = FilterBySendOrOverview
                };
        }

        public ICommand SetGlobalStoreCommand
        {
            get { return _setGlobalStoreCommand; }
            protected set { _setGlobalStoreCommand = value; }
        }

        public ICommand SetGlobalRecallCommand
        {
            get { return _setGlobalRecallCommand; }
            protected set { _setGlobalRecallCommand = value; }
        }

        public List<DataPerAssignerRegularity> StoreData
        {
            get { return _storeData; }
            set
            {
                // Equals on List compares references, so assigning a new list raises the
                // notification even when its contents match the old one.
                if (Equals(value, _storeData)) return;
                _storeData = value;
                OnPropertyChanged("StoreData");
            }
        }

        public List<DataPerAssignerRegularity> RecallData
        {
            get { return _recallData; }
            set
            {
                if (Equals(value, _recallData)) return;
                _recallData = value;
                OnPropertyChanged("RecallData");
            }
        }

        /// <summary>
        /// Does nothing here; GlobalStoreViewModel and GlobalRecallViewModel override it to set
        /// their flag and run their command.
        /// </summary>
        protected virtual void SetGlobalCommand(bool action)
        {
        }

        /// <summary>
        /// The row and column must be stored before SetGlobalCommand runs, because the command
        /// handlers read them from fields, not from arguments.
        /// </summary>
        public void SetCommand(AssignerRegularity row, AutoSection column, bool action)
        {
            _row = row;
            _column = column;
            SetGlobalCommand(action);
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Any other event type is ignored and leaves the current data as it was.
            var snapshotValue = e as SnapshotFilterValueEventArgs;
            if (snapshotValue != null)
            {
                var storeData = new List<DataPerAssignerRegularity>();
                foreach (var data in snapshotValue.Store)
                    storeData.Add(new DataPerAssignerRegularity(data.Key, data.Value));

                var recallData = new List<DataPerAssignerRegularity>();
                foreach (var data in snapshotValue.Recall)
                    recallData.Add(new DataPerAssignerRegularity(data.Key, data.Value));

                // Both lists are replaced together, and each raises its own change notification.
                StoreData = storeData;
                RecallData = recallData;
            }
        }

        private void FilterByColumnOrChannel(object arg)
        {
            // With no assigner control attached, nothing is sent. The Store flag is the one set by
            // the subclass just before this runs.
            if (EventAssignerControl != null)
                EventAssignerControl.Send(new SetGlobalStoreValueEventArgs(_row, _column, Store));
        }

        private void FilterBySendOrOverview(object arg)
        {
            // Sends the Recall flag set by the subclass, together with the row and column saved by
            // SetCommand.
            if (EventAssignerControl != null)
                EventAssignerControl.Send(new SetGlobalRecallValueEventArgs(_row, _column, Recall));
        }
    }
}
