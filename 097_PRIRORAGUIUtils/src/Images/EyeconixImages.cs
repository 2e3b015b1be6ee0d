namespace PRIRORA.GUIUtils.Images
{
  /// <summary>
  /// The Eyeconix pictures that a path can show: the images of the Eyeconix folder and of its
  /// category subfolders (the categories of <see cref="CategoryNames"/>), held in the
  /// <see cref="BitmapImageCache"/>.
  /// </summary>
  public class EyeconixImages
  {
    public static EyeconixImages Instance { get; } = new EyeconixImages();

    /// <summary>
    /// Loads the Eyeconix folder and one level of category subfolders into the image cache.
    /// </summary>
    public void LoadEyeconixImages()
    {
      BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Eyeconix, 1);
    }
  }
}
