/*
 * Wraps a single UpdateViewModel child set up with one BroadcastUpdater and exposes it for
 * binding. Unlike the other view models here, it builds no assigner controls and binds no
 * functions.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.ViewModel.Versioning;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class SystemUpdateViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private UpdateViewModel _update;

        #endregion

        public SystemUpdateViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                Update = new UpdateViewModel(new Updater[]
                {
                    new BroadcastUpdater()
                })
            });
        }

        #region Properties

        public UpdateViewModel Update
        {
            get { return _update; }
            private set { _update = value; }
        }

        #endregion

        #region ILoadsInAssignerScope Implementation

        /// <summary>
        /// Left empty: this view model adds nothing to the assigner scope.
        /// </summary>
        public void LoadInScope(AssignerScope scope)
        {
        }

        #endregion
    }
}
