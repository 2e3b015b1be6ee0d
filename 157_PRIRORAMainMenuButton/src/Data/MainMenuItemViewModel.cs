/*
 * A menu item that tracks whether its application is alive and available, and enables itself only
 * when both are true. UpdateItemStates sets both flags and recomputes Enabled. UpdateEnabled can
 * change Enabled only while both flags hold, so it can never enable a dead or unavailable item.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.MainMenuButton.Data
{
    public class MainMenuItemViewModel<TEnum>: ScreenPageMenuItemViewModel<TEnum>
        where TEnum: struct
    {
        public MainMenuItemViewModel(TEnum item)
            :base(item)
        {

        }

        #region Properties

        public bool IsAlive
        {
            get { return _isAlive; }
            private set { _isAlive = value; }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            private set { _isAvailable = value; }
        }

        public bool CanBeEnabled
        {
            get
            {
                return IsAlive && IsAvailable;
            }
        }


        #endregion //Properties

        public void UpdateItemStates(bool alive, bool available)
        {
            IsAlive = alive;
            IsAvailable = available;
            Enabled = CanBeEnabled;
        }

        public void UpdateEnabled(bool enabled)
        {
            // If CanBeEnabled is false the call is ignored, and Enabled keeps the false value that
            // UpdateItemStates gave it.
            if (CanBeEnabled)
            {
                Enabled = enabled;
            }
        }

        private bool _isAlive;
        private bool _isAvailable;
    }
}
