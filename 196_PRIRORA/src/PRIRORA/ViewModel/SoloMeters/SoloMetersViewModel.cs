/*
 * Creates the two solo bus view models, SoloA and SoloB, each with NumOfSoloChannels output
 * channels. It exposes them as a fixed read-only list and forwards LoadInScope to each of them,
 * SoloA first.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.SoloMeters
{
    public class SoloMetersViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
    {
        #region Fields (2) 

        private ReadOnlyCollection<SoloBusViewModel> m_soloBusses;
        /// <summary>
        /// Passed to each bus, where it reaches that bus's output selector.
        /// </summary>
        public const int NumOfSoloChannels = 3;

        #endregion Fields 

        #region Constructors (1) 

        public SoloMetersViewModel()
        {
            // Wraps a fixed two-element array, so callers can read the buses but cannot add or
            // remove any.
            SoloBusses = new ReadOnlyCollection<SoloBusViewModel>(new[]
			{
				new SoloBusViewModel(SoloBusViewModel.SoloBus.SoloA, NumOfSoloChannels),
				new SoloBusViewModel(SoloBusViewModel.SoloBus.SoloB, NumOfSoloChannels)
			});
        }

        #endregion Constructors 

        #region Properties (1) 

        public ReadOnlyCollection<SoloBusViewModel> SoloBusses
        {
            get { return m_soloBusses; }
            private set { m_soloBusses = value; }
        }

        #endregion Properties 

        #region Methods (1) 

        // Public Methods (1) 

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Every bus receives the same caller scope and builds its own prefixed scope from it.
            foreach (var soloBusViewModel in SoloBusses)
            {
                soloBusViewModel.LoadInScope(assignerScope);
            }
        }

        #endregion Methods 
    }
}
