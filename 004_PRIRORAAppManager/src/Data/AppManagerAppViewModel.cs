/*
 * Pairs one application's button view model with a load-by-default switch view model. The
 * constructor keeps the control-name prefix and creates both children. Load loads them within a
 * local assigner scope but binds only the switch here; the button view model binds its own
 * controls in its own Load.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.AppManager.Data
{
    public class AppManagerAppViewModel : ContainerViewModel
    {
        readonly AppManagerButtonViewModel button;
        readonly LedSwitchAssignerControlViewModel loadByDef;
        /// <summary>
        /// Prefix for assigner control names; only the switch binding at Load uses it in this
        /// class.
        /// </summary>
        readonly string appNameCtrl;

        public AppManagerAppViewModel(string appNameCtrl, string appNameView)
        {
            this.appNameCtrl = appNameCtrl;
            AddChildren(
                button = new AppManagerButtonViewModel(appNameCtrl, appNameView),
                loadByDef = new LedSwitchAssignerControlViewModel()
                );
        }

        #region ViewModel Properties
        public AppManagerButtonViewModel Button
        {
            get { return button; }
        }

        public LedSwitchAssignerControlViewModel LoadByDef
        {
            get { return loadByDef; }
        }

        #endregion

        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.Local, Regular = 0, Index = 0 })
            {
                LoadAllScopedChildren(scope);
                // For the prefix Editor, the switch binds to EditorLoadByDefault.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { LoadByDef, appNameCtrl + @"LoadByDefault" }
                });
            }
        }
    }
}
