/*
 * Shows one mix pass to the assigner as an id, a name and a date text. Display events fill these
 * values and prepare blanks them. Id can be set only inside the class and reports changes through
 * IdChanged rather than PropertyChanged, so owners can react when a different pass becomes
 * current.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.DynamicAutomation
{
    public class MixPassIdNameAndDateViewModel : AssignerControlViewModel
    {
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name)
                    return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Date
        {
            get { return date; }
            set
            {
                if (value == date)
                    return;
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public int? Id
        {
            get { return id; }
            // Private, so only display and prepare handling move the id; setting an equal value
            // raises nothing, so the event fires only on a real change.
            private set
            {
                if (value == id)
                    return;
                id = value;
                IdChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IdChanged;

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            Name = Date = "";
            Id = null;
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Other event argument types are ignored and leave all three values as they were.
            if (valueEventArgs is MixPassIdNameAndDateValueEventArgs idNameAndDate)
            {
                Id = idNameAndDate.MixPassUid;
                // A null uid blanks the name and date, so no text from the previous pass remains
                // beside an empty id.
                if (idNameAndDate.MixPassUid != null)
                {
                    Name = idNameAndDate.MixPassName;
                    Date = idNameAndDate.MixPassCreationDateTime.ToString();
                }
                else Name = Date = "";
            }
        }
        private string name;
        private string date;
        private int? id;
    }
}
