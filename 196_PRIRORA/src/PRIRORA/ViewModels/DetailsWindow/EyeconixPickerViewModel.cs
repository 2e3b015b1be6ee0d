using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Images;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModels.DetailsWindow
{
    /// <summary>
    /// The Eyeconix part of the Eyeconix details: the path's Eyeconix image, and the images of the
    /// chosen category to pick it from, shown on the path's colour.
    /// </summary>
    public class EyeconixPickerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private List<SimpleButtonViewModel> mSelectableImages = new List<SimpleButtonViewModel>();

        public EyeconixPickerViewModel(ColourAssignerControlViewModel pathColour)
        {
            PathColour = pathColour;
            AddChildren(PathEyeconix = new ImageDisplayViewModel(SystemFilePaths.EyeconixDir, BitmapImageCache.ImageCategory.Eyeconix.ToString()));
        }

        /// <summary>The path's colour, owned by the colour picker.</summary>
        public ColourAssignerControlViewModel PathColour { get; private set; }

        /// <summary>The path's Eyeconix image.</summary>
        public ImageDisplayViewModel PathEyeconix { get; private set; }

        /// <summary>One button per image of the current category; its name is the image's file.</summary>
        public List<SimpleButtonViewModel> SelectableImages
        {
            get { return mSelectableImages; }
            private set
            {
                if (value != mSelectableImages)
                {
                    mSelectableImages = value;
                    OnPropertyChanged(nameof(SelectableImages));
                }
            }
        }

        /// <summary>
        /// Null, empty, "All" or a category that CategoryNames does not know all offer every image;
        /// a category offers the images of its folder under the Eyeconix folder.
        /// </summary>
        public void SetCategoryForSelectableImages(string categoryName)
        {
            IEnumerable<string> images = BitmapImageCache.GetAllImagesForCategory(BitmapImageCache.ImageCategory.Eyeconix).Keys;
            if (!string.IsNullOrEmpty(categoryName) && categoryName != "All" && CategoryNames.Instance.CategoryNameExists(categoryName))
            {
                images = images.Where(image => string.Equals(Path.GetFileName(Path.GetDirectoryName(image)), categoryName, StringComparison.OrdinalIgnoreCase));
            }

            var selectableImages = new List<SimpleButtonViewModel>();
            foreach (var image in images.OrderBy(image => image, StringComparer.OrdinalIgnoreCase))
            {
                var button = new SimpleButtonViewModel { Name = image };
                button.PressedEvent += SelectableImage_Pressed;
                selectableImages.Add(button);
            }

            SelectableImages = selectableImages;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { PathEyeconix, "PathEyeconix" },
            });
        }

        /// <summary>A pressed image becomes the path's Eyeconix.</summary>
        private void SelectableImage_Pressed(object sender, EventArgs e)
        {
            var image = sender as SimpleButtonViewModel;
            if (image != null)
            {
                PathEyeconix.UpdateImage(image.Name);
            }
        }
    }
}
