using System.Collections.Generic;
using PRIRORA.GUIUtils.Images;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.LayerManager
{
    /// <summary>
    /// A path row's Eyeconix image, bound as "PathEyeconix" in the scope it is loaded in.
    /// </summary>
    public class EyeconixViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public EyeconixViewModel()
        {
            AddChildren(PathEyeconix = new ImageDisplayViewModel(SystemFilePaths.EyeconixDir, BitmapImageCache.ImageCategory.Eyeconix.ToString()));
        }

        public ImageDisplayViewModel PathEyeconix { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { PathEyeconix, "PathEyeconix" },
            });
        }
    }
}
