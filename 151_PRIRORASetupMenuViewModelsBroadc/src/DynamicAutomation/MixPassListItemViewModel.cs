/*
 * One row of a mix pass list. Its id, name and creation time are copied from the event arguments
 * once, at construction. Two flags track whether the user has ticked the row for editing and
 * whether it is the pass currently loaded. The loaded flag changes only through
 * UpdateIsCurrentLoadedPass, which compares a given id with this row's Id, and the press command
 * passed in is exposed for the row's button.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MixPassListItemViewModel : ViewModel
    {
        #region Fields

        private bool _isCheckedForEdit;
        private bool _isCurrentLoadedPass;

        private readonly int _mixPassId;
        private readonly string _name;
        private readonly string _dateTimeStr;
        private readonly PressCommandViewModel _cmdVm;

        #endregion

        #region Constructors

        public MixPassListItemViewModel(MixPassIdNameAndDateValueEventArgs args, PressCommandViewModel cmdVm)
        {
            // A null uid is stored as -1, so Id always has a value; a later
            // UpdateIsCurrentLoadedPass(-1) would mark such a row as loaded.
            _mixPassId = args.MixPassUid ?? -1;
            _name = args.MixPassName;
            // The date is formatted once here with its default ToString, and the text never
            // changes afterwards.
            _dateTimeStr = args.MixPassCreationDateTime.ToString();
            _cmdVm = cmdVm;
        }

        #endregion

        #region Properties

        public int Id
        {
            get { return _mixPassId; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string DateTimeStr
        {
            get { return _dateTimeStr; }
        }

        public bool IsCheckedForEdit
        {
            get { return _isCheckedForEdit; }
            set
            {
                // A notification is raised only on a real change, so setting the same value again
                // raises no PropertyChanged.
                if (_isCheckedForEdit != value)
                {
                    _isCheckedForEdit = value;
                    OnPropertyChanged("IsCheckedForEdit");
                }
            }
        }

        public bool IsCurrentLoadedPass
        {
            get { return _isCurrentLoadedPass; }
            private set
            {
                if (_isCurrentLoadedPass != value)
                {
                    _isCurrentLoadedPass = value;
                    OnPropertyChanged("IsCurrentLoadedPass");
                }
            }
        }

        public PressCommandViewModel PressCommand
        {
            get
            {
                return _cmdVm;
            }
        }
        #endregion

        #region Methods

        internal void UpdateIsCurrentLoadedPass(int? loadedPassId)
        {
            // A null id clears the flag. Otherwise the id is compared with Id: a loaded pass of 7
            // with Id 7 gives true, and with Id 3 gives false.
            IsCurrentLoadedPass = loadedPassId == null ? false : loadedPassId.Value.Equals(Id);
        }

        #endregion
    }
}
