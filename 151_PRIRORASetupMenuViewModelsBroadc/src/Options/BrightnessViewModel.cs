/*
 * Groups the screen brightness and surface tile brightness controls as two UnitBrightnessViewModel
 * children. When loaded into an assigner scope, it passes the scope on through
 * LoadAllScopedChildren instead of naming controls itself.
 */
using PRIRORA.ViewModel.Brightness;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class BrightnessViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public BrightnessViewModel()
        {
            // The properties are assigned inside the AddChildren call, so each child is both
            // exposed by name and registered with the container.
            AddChildren(
                ScreenBrightness = new UnitBrightnessViewModel("Screen", "Console Screens"),
                SurfaceBrightness = new UnitBrightnessViewModel("Surface", "Surface Tiles")
            );
        }

        public UnitBrightnessViewModel ScreenBrightness { get; private set; }
        public UnitBrightnessViewModel SurfaceBrightness { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
        }
    }
}
