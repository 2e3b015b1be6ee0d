using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.UI.FFTOverlay
{
    /// <summary>Holds the global settings of the FFT overlay.</summary>
    public class FftOverlayGlobalSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel fftGlobalEnable;
        private readonly LedSwitchAssignerControlViewModel fftFollowSelectedPath;

        /// <summary>Creates the global settings switches.</summary>
        public FftOverlayGlobalSettingsViewModel()
        {
            // Both switches become children, so they share this container's lifetime.
            this.AddChildren(new ViewModel[]
            {
                this.fftGlobalEnable = new LedSwitchAssignerControlViewModel(),
                this.fftFollowSelectedPath = new LedSwitchAssignerControlViewModel(),
            });
        }

        /// <summary>Gets the switch that enables the FFT overlay globally.</summary>
        public LedSwitchAssignerControlViewModel FftGlobalEnable
        {
            get
            {
                return this.fftGlobalEnable;
            }
        }

        /// <summary>Gets the switch that makes the FFT overlay follow the selected path.</summary>
        public LedSwitchAssignerControlViewModel FftFollowSelectedPath
        {
            get
            {
                return this.fftFollowSelectedPath;
            }
        }

        /// <summary>Builds the switch controls within the given scope.</summary>
        public void LoadInScope(AssignerScope scope)
        {
            // These names are fixed and take no prefix. Two instances loaded in one scope would
            // request the same control names.
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { FftGlobalEnable, nameof(FftGlobalEnable) },
                { FftFollowSelectedPath, nameof(FftFollowSelectedPath) },
            });
        }
    }
}
