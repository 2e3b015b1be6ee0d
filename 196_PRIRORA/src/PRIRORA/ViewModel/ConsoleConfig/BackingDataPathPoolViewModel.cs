/*
 * A view model for one named path pool, exposing four integer assigner controls for the maximum
 * and engaged DSP path counts and in-use path counts. The constructor creates the controls and
 * registers them as children. LoadInScope later binds each one to its assigner name inside a
 * sub-scope named after the pool. LoadInScope relies on the controls that the constructor has
 * already set.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class BackingDataPathPoolViewModel : PathPoolBaseViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BackingDataPathPoolViewModel(ConsoleConfigurationUtils.PathPoolName name, IEnumerable<ConsoleConfigurationUtils.PathTypeName> pathTypesInPool)
            : base(name, pathTypesInPool)
        {
            // Each property is assigned inside the array initializer, so the same instance is
            // stored and added as a child in one step.
            base.AddChildren(new UIFramework.ViewModel[]
            {
                MaxAvailableDspPaths = new IntAssignerControlViewModel(),
                NumOfEngagedDspPaths = new IntAssignerControlViewModel(),
                MaxAvailableInUsePaths = new IntAssignerControlViewModel(),
                NumOfEngagedInUsePaths = new IntAssignerControlViewModel(),
            });
        }

        #region Properties

        public IntAssignerControlViewModel MaxAvailableDspPaths { get; private set; }

        public IntAssignerControlViewModel NumOfEngagedDspPaths { get; private set; }

        public IntAssignerControlViewModel MaxAvailableInUsePaths { get; private set; }

        public IntAssignerControlViewModel NumOfEngagedInUsePaths { get; private set; }

        #endregion Properties

        #region Misc Methods

        public void LoadInScope(AssignerScope scope)
        {
            // The sub-scope is keyed by the pool name, so the four names below resolve separately
            // for each pool.
            AssignerScope subScope = scope.Extend(Name.ToString());

            // Maps each control to the assigner name it is built against within the sub-scope.
            Extensions.BuildAssignerControls(subScope, new Dictionary<IBuildsAssignerControl, string>()
            {
                { MaxAvailableDspPaths, "DspMaxPaths" }, 
                { NumOfEngagedDspPaths, "DspNumPaths" }, 
                { MaxAvailableInUsePaths, "InUseMaxPaths" }, 
                { NumOfEngagedInUsePaths, "InUseNumPaths" }, 
            });
        }

        #endregion Misc Methods
    }
}
