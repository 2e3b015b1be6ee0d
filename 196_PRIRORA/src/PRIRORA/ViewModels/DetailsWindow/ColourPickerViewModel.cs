using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModels.DetailsWindow
{
    /// <summary>
    /// The colour part of the Eyeconix details: the path's colour, offered in the colours its
    /// function allows.
    /// </summary>
    public class ColourPickerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ColourPickerViewModel()
        {
            AddChildren(CurPathColour = new ColourAssignerControlViewModel());
        }

        /// <summary>The path's colour; the Eyeconix picker shows its images on it.</summary>
        public ColourAssignerControlViewModel CurPathColour { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { CurPathColour, "PathColour" },
            });
        }
    }
}
