/*
 * Holds a mix pass name for display: a prepare event clears it to an empty string, and a display
 * event copies the name from mix pass arguments, each raising a change notification for Name.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.StatusStrip.Data
{
    public class MixPassNameViewModel : AssignerControlViewModel
    {
        private string m_name;

        public MixPassNameViewModel()
        {
        }

        public string Name
        {
            get { return m_name; }
            // The setter raises no notification, so code that assigns Name must call
            // OnPropertyChanged itself, as both handlers do.
            set { m_name = value; }
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            Name = "";

            OnPropertyChanged(nameof(Name));
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Value arguments of any other type are ignored and leave the previous name in place.
            if (valueEventArgs is MixPassIdNameAndDateValueEventArgs x_mix)
            {
                Name = x_mix.MixPassName;

                OnPropertyChanged(nameof(Name));
            }                
        }
    }
}
