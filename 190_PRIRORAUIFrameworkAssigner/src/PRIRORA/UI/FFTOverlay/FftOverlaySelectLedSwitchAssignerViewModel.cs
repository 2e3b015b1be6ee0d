/*
 * Combines two LED switch children into one colour. When the follow switch's LED is on, its main
 * colour is shown; otherwise the select switch's main colour is shown. Any of the three events
 * that can change that choice recomputes SelectedColour, which raises PropertyChanged only when
 * the value actually differs. Input validity is taken from the select switch alone and re-raised
 * through InputValidityChanged with the original sender. LoadInScope binds the children to the
 * assigner controls "FFTOverlaySelect" and "FFTOverlayFollowSelectedCtrl".
 */
namespace PRIRORA.UI.FFTOverlay
{
    using System;

    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework.Assigner;

    public class FftOverlaySelectLedSwitchAssignerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel select;

        private readonly LedSwitchAssignerControlViewModel followEnabled;

        private LedColourType selectedColour;

        private InputValidity inputValid;

        public FftOverlaySelectLedSwitchAssignerViewModel()
        {
            this.AddChildren(
                this.select = new LedSwitchAssignerControlViewModel(),
                this.followEnabled = new LedSwitchAssignerControlViewModel());

            this.FollowEnabled.BoolLedStateChanged += this.OnColourSourceChanged;
            
            this.FollowEnabled.MainColourChanged += this.OnColourSourceChanged;

            this.Select.MainColourChanged += this.OnColourSourceChanged;
            // Seeds the colour from the children's initial state, because the handlers above only
            // catch later changes.
            this.UpdateSelectedColour();

            // Until this event first fires, IsInputValid keeps the default value of InputValidity.
            this.Select.InputValidityChanged += this.SelectOnInputValidityChanged;
        }

        public LedSwitchAssignerControlViewModel Select => this.select;

        public LedSwitchAssignerControlViewModel FollowEnabled => this.followEnabled;

        public LedColourType SelectedColour
        {
            get
            {
                return this.selectedColour;
            }

            set
            {
                if (this.selectedColour != value)
                {
                    this.selectedColour = value;
                    this.OnPropertyChanged(nameof(SelectedColour));
                }
            }
        }

        public event EventHandler InputValidityChanged;

        public InputValidity IsInputValid
        {
            get { return this.inputValid; }

            private set { this.inputValid = value; }
        }

        private void SelectOnInputValidityChanged(object sender, EventArgs e)
        {
            this.IsInputValid = this.Select.InputValid;
            this.InputValidityChanged?.Invoke(sender, e);
        }

        private void UpdateSelectedColour()
        {
            // With the follow LED on, the result stays the follow switch's colour even when the
            // select colour changes; with it off, the result is the select switch's colour.
            this.SelectedColour = this.FollowEnabled.BoolLedState
                                       ? this.FollowEnabled.MainColour
                                       : this.Select.MainColour;
        }

        private void OnColourSourceChanged(
            object sender,
            EventArgs e)
        {
            this.UpdateSelectedColour();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                {
                    { this.Select,         "FFTOverlaySelect" },
                    { this.FollowEnabled,  "FFTOverlayFollowSelectedCtrl" }
                }.BuildAssignerControls(assignerScope);
        }
    }
}
