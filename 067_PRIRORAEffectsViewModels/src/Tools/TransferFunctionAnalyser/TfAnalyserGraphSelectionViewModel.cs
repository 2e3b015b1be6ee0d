/*
 * Holds three LED switch controls, ShowMag, ShowPhase and ShowIr, and binds each one to an
 * assigner control named after its property, inside a scope extended by a prefix given at
 * construction.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    public class TfAnalyserGraphSelectionViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Appended to the incoming scope in LoadInScope, so it is what separates the control names
        /// of one instance from those of another.
        /// </summary>
        private readonly string ctrlNamePrefix;

        public TfAnalyserGraphSelectionViewModel(string ctrlNamePrefix = "")
        {
            this.ctrlNamePrefix = ctrlNamePrefix;
            // The switches are created and registered as children here, so they exist before
            // LoadInScope binds them.
            AddChildren(
                ShowMag = new LedSwitchAssignerControlViewModel(),
                ShowPhase = new LedSwitchAssignerControlViewModel(),
                ShowIr = new LedSwitchAssignerControlViewModel());
        }

        public LedSwitchAssignerControlViewModel ShowMag { get; private set; }
        public LedSwitchAssignerControlViewModel ShowPhase { get; private set; }
        public LedSwitchAssignerControlViewModel ShowIr { get; private set; }
        
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The extended scope lives only while the controls are built, and it is disposed when
            // the using block is left.
            using (var subScope = assignerScope.Extend(ctrlNamePrefix))
            {
                this.BuildAssignerControls(subScope,
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        { ShowMag, nameof(ShowMag) },
                        { ShowPhase, nameof(ShowPhase) },
                        { ShowIr, nameof(ShowIr) }
                    });
            }
        }
    }
}
