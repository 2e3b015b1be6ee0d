using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.CueAutomation
{
    /// <summary>
    /// The crossfade (fade) and transition progress of the running cue, as the cue progress
    /// control reports them. Each value raises its own event when it changes.
    /// </summary>
    public class CrossfadeTransitionProgressAssignerControlViewModel : AssignerControlViewModel
    {
        private double fadeProgressValue;
        private double transitionProgressValue;

        public double FadeProgressValue
        {
            get { return fadeProgressValue; }
            private set
            {
                if (fadeProgressValue == value)
                {
                    return;
                }

                fadeProgressValue = value;
                OnPropertyChanged(nameof(FadeProgressValue));
                FadeProgressValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double TransitionProgressValue
        {
            get { return transitionProgressValue; }
            private set
            {
                if (transitionProgressValue == value)
                {
                    return;
                }

                transitionProgressValue = value;
                OnPropertyChanged(nameof(TransitionProgressValue));
                TransitionProgressValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler FadeProgressValueChanged;

        public event EventHandler TransitionProgressValueChanged;

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            // Other kinds of display value leave the progress as it was.
            if (valueEventArgs is CueNavigatorCrossfadeTransitionProgressValueEventArgs progress)
            {
                FadeProgressValue = progress.CrossfadeProgress;
                TransitionProgressValue = progress.TransitionProgress;
            }
        }
    }
}
