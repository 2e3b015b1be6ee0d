/*
 * Picks the Fx image for an effects rack from several bound values and returns it from
 * BitmapImageCache. WPF's UnsetValue comes back when values are missing, are of the wrong type, or
 * map to no path. Banner, icon and small-screen banner paths come from per-rack tables, while
 * meter paths come from GetMeterImageUri, which also needs the LED status and part type. Any path
 * that is not an absolute URI is resolved against the Fx root directory.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.GUIUtils.Images;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.Images
{
  /// <summary>
  /// Converts an array of values to a BitmapImage  Returns a VU Meter for the given EffectsRackType, FxImageType, Status (LedStatus) and PartType
  /// </summary>
  public class BitmapVUMeterImageMultiValueConverter : IMultiValueConverter
  {
    /// <summary>
    /// The class has no state, so one shared object serves every binding.
    /// </summary>
    private static readonly BitmapVUMeterImageMultiValueConverter s_instance = new BitmapVUMeterImageMultiValueConverter();
    public static BitmapVUMeterImageMultiValueConverter Instance
    {
      get { return s_instance; }
    }


    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      var imageUri = string.Empty;
      // Every image here is looked up in the Fx category.
      var imageCategory = BitmapImageCache.ImageCategory.Fx;

      // We need to check the number of values because under some weird circumstances this is called when 
      // the number of values doesn't match! (Reassigning the EffectsRack after loading the file)
      // -> This converter links an Image to a VU Meter, based on FXRackType, and LedStatus
      //    [0] = EffectsRackType
      //    [1] = FxImageType (Banner, Icon, SmallScreenBanner, Meter, SmallScreenMeter) 
      //    [2] = LedStatus (Off, On)
      //    [3] = FxImagePartType (Background, Foreground)
      if (values == null || values.Length < 2)
        return DependencyProperty.UnsetValue;

      EffectsRackType rackType;

      // Type tests rather than casts, so a value of any other type, or null, yields UnsetValue
      // instead of throwing.
      var value = values[0];
      if (value is EffectsRackType)
        rackType = (EffectsRackType) value;
      else
        return DependencyProperty.UnsetValue;

      BitmapImageCache.FxImageType imageType;
      value = values[1];
      if (value is BitmapImageCache.FxImageType)
        imageType = (BitmapImageCache.FxImageType) value;
      else
        return DependencyProperty.UnsetValue;


      // Unset has no case and leaves the path empty, so it ends in UnsetValue.
      switch (imageType)
      {
        case BitmapImageCache.FxImageType.Banner:
          // A rack type absent from the table sets imageUri to null, which the whitespace test
          // below also catches.
          FxImageBanners.UriDictionary.TryGetValue(rackType, out imageUri);
          break;
        case BitmapImageCache.FxImageType.Icon:
          FxImageIcons.UriDictionary.TryGetValue(rackType, out imageUri);
          break;
        case BitmapImageCache.FxImageType.SmallScreenBanner:
          FxSmallScreenImageBanners.UriDictionary.TryGetValue(rackType, out imageUri);
          break;
        case BitmapImageCache.FxImageType.Meter:
        case BitmapImageCache.FxImageType.SmallScreenMeter:
          // This indexes values[2] and values[3], so a meter binding with fewer than four values
          // returns UnsetValue.
          if (values.Length < 4)
            return DependencyProperty.UnsetValue;
          imageUri = GetMeterImageUri(rackType, imageType, values[2], values[3]);
          break;
      }

      if (string.IsNullOrWhiteSpace(imageUri))
        return DependencyProperty.UnsetValue;

      // Example: SL8082GChannelStrip, Meter, On, Background gives
      // "Dynamics\BusCompressor\BusComp_Meter1_BG.png", which is not absolute, so it is joined to
      // the Fx root directory before the lookup.
      return BitmapImageCache.GetImage(imageCategory, imageUri, !IsAbsoluteUri(imageUri)) ?? DependencyProperty.UnsetValue;

    }


    /// <summary>
    /// Logs an error and returns UnsetValue for every target instead of throwing, so a two-way
    /// binding that pushes a value back leaves its sources unchanged.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
      global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
        "BitmapImageMultiValueConverter: ConvertBack not supported");
      var result = new object[targetType.Length];
      for (var i = 0; i < result.Length; i++)
        result[i] = DependencyProperty.UnsetValue;
      return result;
    }

    [DebuggerStepThrough]
    private static bool IsAbsoluteUri(string uriString)
    {
      Uri uri;
      if (Uri.TryCreate(uriString, UriKind.RelativeOrAbsolute, out uri) && uri.IsAbsoluteUri)
        return true;
      return false;
    }

    /// <summary>
    /// Each of the four branches matches one status and part combination, and within it the image
    /// type picks the full-size or small-screen table. A status other than On or Off, or a status
    /// or part of another type, leaves the empty string.
    /// </summary>
    private string GetMeterImageUri(EffectsRackType rackType, BitmapImageCache.FxImageType imageType, object status, object partType)
    {
      var imageUri = string.Empty;
      if (status != null && status is LedStatus)
      {
        var ledStat = (LedStatus)status;

        if (partType != null && partType is BitmapImageCache.FxImagePartType)
        {
          var imgPart = (BitmapImageCache.FxImagePartType)partType;

          if (ledStat == LedStatus.On && imgPart == BitmapImageCache.FxImagePartType.Background)
          {
            if (imageType == BitmapImageCache.FxImageType.Meter)
              FxImageMeters.UriMeterOnBackgroundDictionary.TryGetValue(rackType, out imageUri);
            if (imageType == BitmapImageCache.FxImageType.SmallScreenMeter)
              FxSmallScreenMeters.UriSCMeterOnBackgroundDictionary.TryGetValue(rackType, out imageUri);
          }
          if (ledStat == LedStatus.On && imgPart == BitmapImageCache.FxImagePartType.Foreground)
          {
            if (imageType == BitmapImageCache.FxImageType.Meter)
              FxImageMeters.UriMeterOnForegroundDictionary.TryGetValue(rackType, out imageUri);
            if (imageType == BitmapImageCache.FxImageType.SmallScreenMeter)
              FxSmallScreenMeters.UriSCMeterOnForegroundDictionary.TryGetValue(rackType, out imageUri);
          }
          if (ledStat == LedStatus.Off && imgPart == BitmapImageCache.FxImagePartType.Background)
          {
            if (imageType == BitmapImageCache.FxImageType.Meter)
              FxImageMeters.UriMeterOffBackgroundDictionary.TryGetValue(rackType, out imageUri);
            if (imageType == BitmapImageCache.FxImageType.SmallScreenMeter)
              FxSmallScreenMeters.UriSCMeterOffBackgroundDictionary.TryGetValue(rackType, out imageUri);
          }
          if (ledStat == LedStatus.Off && imgPart == BitmapImageCache.FxImagePartType.Foreground)
          {
            if (imageType == BitmapImageCache.FxImageType.Meter)
              FxImageMeters.UriMeterOffForegroundDictionary.TryGetValue(rackType, out imageUri);
            if (imageType == BitmapImageCache.FxImageType.SmallScreenMeter)
              FxSmallScreenMeters.UriSCMeterOffForegroundDictionary.TryGetValue(rackType, out imageUri);
          }
        }
      }
      return imageUri;
    }

  }
}
