using System;
using System.Windows.Media.Imaging;

namespace PRIRORA.GUIUtils.Images
{
  public static class BitmapImageEx
  {
    // Creates and initialises a bitmap from a URI.
    public static BitmapImage MakeFrozenBitmapImage(string uriStr)
    {
      var frozenBitmapImage = new BitmapImage();
      frozenBitmapImage.BeginInit();
      // RelativeOrAbsolute lets both pack or file URIs and relative paths through; a relative one
      // is resolved by WPF.
      frozenBitmapImage.UriSource = new Uri(uriStr, UriKind.RelativeOrAbsolute);
      frozenBitmapImage.EndInit();
      frozenBitmapImage.Freeze();  // This is essential to prevent false "can't find my image" errors in the Visualiser.
      return frozenBitmapImage;
    }
  }
}
