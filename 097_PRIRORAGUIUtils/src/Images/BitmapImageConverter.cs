/*
 * Turns a binding value into a cached image. A string value is used as the path, with the binding
 * parameter giving the ImageCategory; any other value is treated as an EffectsRackType whose
 * banner, icon or small-screen banner path comes from the Fx URI tables, chosen by an FxImageType
 * parameter. The image comes from BitmapImageCache, and WPF's UnsetValue is returned when there is
 * no path or no cached image.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.GUIUtils.Images;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils.Images
{
  /// <summary>
  /// Converts data from EffectsRack objects to Images.
  /// </summary>
  public class BitmapImageConverter : IValueConverter
  {
    public BitmapImageConverter() { }

    private static readonly BitmapImageConverter s_instance = new BitmapImageConverter();

    public static BitmapImageConverter Instance
    {
      get { return s_instance; }
    }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var imageUri = string.Empty;
      var imageCategory = BitmapImageCache.ImageCategory.Fx;

      
      if (value is string)
      {
        imageUri = value as string;
        // The casts on parameter, and on value below, unbox, so a mismatched type throws
        // InvalidCastException instead of returning UnsetValue.
        imageCategory = (BitmapImageCache.ImageCategory)parameter;
      }
      else
      {
        imageCategory = BitmapImageCache.ImageCategory.Fx;
        var imageType = (BitmapImageCache.FxImageType)parameter;
        var rackType = (EffectsRackType)value;

        // Meter, SmallScreenMeter and Unset have no case here and leave the path empty.
        switch (imageType)
        {
          case BitmapImageCache.FxImageType.Banner:
            FxImageBanners.UriDictionary.TryGetValue(rackType, out imageUri);
            break;
          case BitmapImageCache.FxImageType.Icon:
            FxImageIcons.UriDictionary.TryGetValue(rackType, out imageUri);
            break;
          case BitmapImageCache.FxImageType.SmallScreenBanner:
            FxSmallScreenImageBanners.UriDictionary.TryGetValue(rackType, out imageUri);
            break;


        }
      }
      if (string.IsNullOrWhiteSpace(imageUri))
        return DependencyProperty.UnsetValue;

      // Paths that parse as absolute URIs, such as C:\x.png, are looked up as given; others, such
      // as Dynamics\x.png, are joined to the category root.
      return BitmapImageCache.GetImage(imageCategory, imageUri, !IsAbsoluteUri(imageUri)) ?? DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    [DebuggerStepThrough]
    private static bool IsAbsoluteUri(string uriString)
    {
      Uri uri;
      if (Uri.TryCreate(uriString, UriKind.RelativeOrAbsolute, out uri) && uri.IsAbsoluteUri)
        return true;
      return false;
    }
  }
}
