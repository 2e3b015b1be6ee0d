/*
 * Tracks two session frame rates, the one requested and the one actually received, through two
 * assigner event controls created in Load. A display change updates the matching field through
 * UpdateUI. It then raises notices for the enum property and its four boolean flags, so a view can
 * bind one flag per rate. Writing DesiredFrameRate only sends a request; the stored value changes
 * when the assigner reports it back.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
    public class FrameRateSelectionViewModel : ContainerViewModel
    {
        /// <summary>
        /// Desired and actual updates use separate locks, so neither waits on the other.
        /// </summary>
        private readonly object desiredLock = new object();
        private readonly object actualLock = new object();

        private AutoEventAssignerControl eventEssigner;
        private eFrameRate desiredFrameRate;
        private eFrameRate actualFrameRate;

        public FrameRateSelectionViewModel()
        {
        }

        /// <summary>
        /// Load must run before DesiredFrameRate is set, because the setter sends through
        /// eventEssigner, which is created here. Both controls bind at SessionInfo with regular 0
        /// and index 0. The desired rate uses "FrameRate" and the actual rate uses
        /// "ReceivedFrameRate".
        /// </summary>
        public override void Load()
        {
            base.Load();
            eventEssigner = new AutoEventAssignerControl("Frame Rate Control", AssignerRegularity.SessionInfo, 0, 0);
            eventEssigner.DisplayChanged += OnFrameRateChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(eventEssigner, "FrameRate", AssignerRegularity.SessionInfo, 0, 0, AssignerFunctionLocation.SignalProcessing);

            AutoEventAssignerControl actualFrameRateEssigner = new AutoEventAssignerControl("Actual Frame Rate Control", AssignerRegularity.SessionInfo, 0, 0);
            actualFrameRateEssigner.DisplayChanged += OnActualFrameRateChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(actualFrameRateEssigner, "ReceivedFrameRate", AssignerRegularity.SessionInfo, 0, 0, AssignerFunctionLocation.SignalProcessing);

        }
        public eFrameRate DesiredFrameRate
        {
            get { return desiredFrameRate; }
            // The field is not written here. After a set, the getter returns the old value until
            // OnFrameRateChanged receives the reported value.
            set { eventEssigner.Send(new EnumValueEventArgs<eFrameRate>(value)); }
        }

        public bool Desired24
        {
            // Only these four rates have flags, so any value other than these four leaves all four
            // flags false.
            get { return (desiredFrameRate == eFrameRate.e24FPS); }
        }

        public bool Desired25
        {
            get { return (desiredFrameRate == eFrameRate.e25FPS); }
        }

        public bool Desired30
        {
            get { return (desiredFrameRate == eFrameRate.e30FPS); }
        }

        public bool Desired30Df
        {
            get { return (desiredFrameRate == eFrameRate.e30DFFPS); }
        }

        public eFrameRate ActualFrameRate
        {
            get { return actualFrameRate; }
        }

        public bool Is24
        {
            get { return (actualFrameRate == eFrameRate.e24FPS); }
        }

        public bool Is25
        {
            get { return (actualFrameRate == eFrameRate.e25FPS); }
        }

        public bool Is30
        {
            get { return (actualFrameRate == eFrameRate.e30FPS); }
        }

        public bool Is30Df
        {
            get { return (actualFrameRate == eFrameRate.e30DFFPS); }
        }

        private void OnFrameRateChanged(object sender, ValueEventArgs e)
        {
            UpdateUI(() =>
            {
                // Arguments of any other type are ignored, and the field and notices stay
                // unchanged.
                var enumArgs = e as EnumValueEventArgs<eFrameRate>;
                if (enumArgs != null)
                {
                    lock (desiredLock)
                    {
                        desiredFrameRate = enumArgs.EnumValue;
                        // The enum and all four flags are announced because one change can flip
                        // two flags at once: going from 24 to 25 turns Desired24 off and Desired25
                        // on.
                        OnPropertyChanged("DesiredFrameRate");
                        OnPropertyChanged("Desired24");
                        OnPropertyChanged("Desired25");
                        OnPropertyChanged("Desired30");
                        OnPropertyChanged("Desired30Df");
                    }
                }
            });
        }

        private void OnActualFrameRateChanged(object sender, ValueEventArgs e)
        {
            UpdateUI(() =>
            {
                var enumArgs = e as EnumValueEventArgs<eFrameRate>;
                if (enumArgs != null)
                {
                    lock (actualLock)
                    {
                        actualFrameRate = enumArgs.EnumValue;
                        OnPropertyChanged("ActualFrameRate");
                        OnPropertyChanged("Is24");
                        OnPropertyChanged("Is25");
                        OnPropertyChanged("Is30");
                        OnPropertyChanged("Is30Df");
                    }
                }
            });
        }
    }
}
