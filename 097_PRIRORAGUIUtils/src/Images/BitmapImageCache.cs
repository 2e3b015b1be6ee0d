/*
 * Loads image files from disk into frozen WPF BitmapImages and serves them by category and path,
 * from one static table of per-category caches guarded by a single lock. A category must first be
 * registered with CreateImageCategory, which builds its cache around the root directory listed in
 * s_rootDirs. AddBitmapFromFile then loads single files, while AddImagesFromSubDirs registers the
 * category itself and walks its root directory. GetImage resolves a path, optionally relative to
 * the category root, and returns the cached image or null. Images are decoded fully at load, so
 * the files are not held open afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.Images
{
  public static class BitmapImageCache
  {
    private static readonly SeverityTraceSource s_severity = new GuiSeverityTraceSource("BitmapImageCache", SourceLevels.Information);

    /// <summary>
    /// Root directory for each category; CreateImageCategory and AddImagesFromSubDirs index it
    /// directly, so a category without an entry here throws KeyNotFoundException there.
    /// </summary>
    private static readonly Dictionary<ImageCategory, string> s_rootDirs = new Dictionary<ImageCategory, string>
    {
      { ImageCategory.Uncategorised,   SystemFilePaths.UncategorisedImagesDir },
      { ImageCategory.Automation,      SystemFilePaths.AutomationImagesDir },
      { ImageCategory.Eyeconix,        SystemFilePaths.EyeconixDir },
      { ImageCategory.Fx,              SystemFilePaths.FxImagesDir },
      { ImageCategory.IoSetup,         SystemFilePaths.IoSetupImagesDir },
      { ImageCategory.StatusBar,       SystemFilePaths.StatusBarImagesDir },
      { ImageCategory.ManualRouting,   SystemFilePaths.ManualRoutingImagesDir },
      { ImageCategory.Interop,         SystemFilePaths.InteropImagesDir },
      { ImageCategory.ChannelStrip,    SystemFilePaths.ChannelStripImagesDir },
      { ImageCategory.ModalDialog,     SystemFilePaths.ModalDialogImagesDir },
      { ImageCategory.Events,          SystemFilePaths.EventsImagesDir },
      { ImageCategory.IoSetupRedundancy,SystemFilePaths.IoSetupRedundancyImagesDir },
      { ImageCategory.Buttons,         SystemFilePaths.ButtonsImagesDir },
      { ImageCategory.ExternalControl, SystemFilePaths.ExternalControlImagesDir },
    };

    /// <summary>
    /// Holds the images of one category keyed by full file path, accepting only files under its own
    /// root directory.
    /// </summary>
    private class ImageCategoryCache
    {
      private readonly ImageCategory m_category;
      private readonly string m_rootDir;  // All images for this cache must share the same root dir
      private readonly Dictionary<string, BitmapImage> m_images = new Dictionary<string, BitmapImage>();

      public ImageCategoryCache(ImageCategory category, string rootDir)
      {
        m_category = category;
        // Normalised once so the prefix test in AddImage compares two full paths of the same form.
        m_rootDir = Path.GetFullPath(rootDir);
      }

      public void AddImage(string filepath)
      {
        // Normalising turns forms such as "Fx\..\Fx\a.png" into the full path, so the duplicate
        // check below sees one key whatever form the caller passes.
        filepath = Path.GetFullPath(filepath);
        // A prefix test: with root C:\Img\Fx, the file C:\Img\Fx\Dyn\a.png passes and D:\a.png is
        // logged and skipped.
        if (filepath.StartsWith(m_rootDir))
        {
          // A second add of the same path logs an error and keeps the first image.
          if (!m_images.ContainsKey(filepath))
          {
            var image = new BitmapImage();

            //Make the image read only and close the resource so it can be deleted!
            using (var bmpstream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
              image.BeginInit();
              // OnLoad decodes the whole image during EndInit, which lets the stream close at the
              // end of the using block without losing pixels.
              image.CacheOption = BitmapCacheOption.OnLoad;
              image.CreateOptions |= BitmapCreateOptions.IgnoreColorProfile;
              image.StreamSource = bmpstream;

              image.EndInit();
            }
            // Freezing makes the image read-only so it can be used from any thread; it must follow
            // EndInit.
            image.Freeze();

            m_images.Add(filepath, image);
          }
          else
          {
            s_severity.TraceEvent(TraceEventType.Error, 0, "AddImageUri: image {0} already added", filepath);
          }
        }
        else
        {
          s_severity.TraceEvent(TraceEventType.Error, 0, "AddImageUri: images in category {0} must share same root dir", m_category);
        }
      }

      /// <summary>
      /// Exact, case-sensitive key match, so uri must equal the full path AddImage stored; a miss
      /// returns null.
      /// </summary>
      public BitmapImage GetImage(string uri)
      {
        BitmapImage image;
        m_images.TryGetValue(uri, out image);
        return image;
      }

      /// <summary>
      /// A shallow copy, so callers can enumerate it outside the lock; the image objects themselves
      /// are shared.
      /// </summary>
      public Dictionary<string, BitmapImage> CopyImages()
      {
        return new Dictionary<string, BitmapImage>(m_images);
      }
    }


    private static readonly Dictionary<ImageCategory, ImageCategoryCache> s_imageCaches
      = new Dictionary<ImageCategory, ImageCategoryCache>();

    // We don't support .ico files because they don't freeze, have problems with dispatcher threads etc... so keep clear of icons
    private static readonly HashSet<string> s_allowedImageExtns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
      ".jpg",
      ".jpeg",
      ".gif",
      ".bmp",
      ".png"
    };
    /// <summary>
    /// Exposes the same set instance that AddBitmapFromFile and AddImages check.
    /// </summary>
    public static HashSet<string> AllowedImageExtns { get { return s_allowedImageExtns; } }

    public enum ImageCategory
    {
      Uncategorised,
      Automation,
      Eyeconix,
      Fx,
      IoSetup,
      StatusBar,
      ManualRouting,
      Interop,
      ChannelStrip,
      ModalDialog,
      Events,
      IoSetupRedundancy,
      Buttons,
      ExternalControl,
      // The monitor screen images of the screen query controls (196).
      MonitorScreens,
    }

    /// <summary>
    /// The converters map Banner, Icon and SmallScreenBanner through URI tables and the two meter
    /// types through the meter tables; Unset has no mapping, so it yields no image.
    /// </summary>
    public enum FxImageType
    {
      Unset,
      Icon,
      Banner,
      SmallScreenBanner,
      Meter,
      SmallScreenMeter
    }

    /// <summary>
    /// Picks the background or foreground layer of a meter image in the VU meter converter.
    /// </summary>
    public enum FxImagePartType
    {
      Background, 
      Foreground
    }

    /// <summary>
    /// Logs and returns null when the category has no cache or the path is not cached. With
    /// relative set, uri is first joined to the category root: root D:\Images\Fx and
    /// "Dynamics\a.png" give "D:\Images\Fx\Dynamics\a.png", which must then equal the stored full
    /// path.
    /// </summary>
    public static BitmapImage GetImage(ImageCategory category, string uri, bool relative=false)
    {
      BitmapImage rv = null;
      lock (s_imageCaches)
      {
        ImageCategoryCache imageCache;
        if (s_imageCaches.TryGetValue(category, out imageCache))
        {
          if (relative)
          {
            //[SSLUIDEV-835] strip off \\ from start of channel strip signal gen image URI so
            //it doesn't get used as absolute path when calling Path.Combine
            if (category == ImageCategory.Eyeconix)
            {
              uri = uri.TrimStart('\\');
            }

            uri = Path.Combine(s_rootDirs[category], uri);  // First deal with relative uri's
          }

          rv = imageCache.GetImage(uri);
          if (rv == null)
          {
            s_severity.TraceEvent(TraceEventType.Error, 0, "GetImage: cannot find image for category {0}, URI {1}", category, uri);
          }
        }
        else
        {
          s_severity.TraceEvent(TraceEventType.Error, 0,
            "GetImage: cannot find image cache for category {0}", category);
        }
      }
      return rv;
    }

    /// <summary>
    /// An unknown category gives an empty dictionary without any trace.
    /// </summary>
    public static Dictionary<string, BitmapImage> GetAllImagesForCategory(ImageCategory category)
    {
      lock (s_imageCaches)
      {
        ImageCategoryCache imagesForCategory;
        if (s_imageCaches.TryGetValue(category, out imagesForCategory))
        {
          return imagesForCategory.CopyImages();
        }
      }
      return new Dictionary<string, BitmapImage>();
    }

    /// <summary>
    /// A repeated call logs a warning and leaves the existing cache, with its images, in place.
    /// </summary>
    public static void CreateImageCategory(ImageCategory category)
    {
      lock (s_imageCaches)
      {
        if (!s_imageCaches.ContainsKey(category))
        {
          s_imageCaches.Add(category, new ImageCategoryCache(category, s_rootDirs[category]));
        }
        else
        {
          s_severity.TraceEvent(TraceEventType.Warning, 0, "CreateImageCategory: category {0} already exists", category);
        }
      }
    }

    /// <summary>
    /// The category must already exist, otherwise this only logs. Load failures such as a missing
    /// file propagate to the caller, unlike in AddImages.
    /// </summary>
    public static void AddBitmapFromFile(ImageCategory category, string filepath)
    {
      // The extension check ignores case, so a file named "X.PNG" is accepted here and
      // by AddImages.
      PriroraAssert.Assert(AllowedImageExtns.Contains(Path.GetExtension(filepath)),
        "AddBitmapFromFile: unhandled file extension " + filepath);

      lock (s_imageCaches)
      {
        ImageCategoryCache imageCache;
        s_imageCaches.TryGetValue(category, out imageCache);
        if (imageCache != null)
        {
          imageCache.AddImage(filepath);
        }
        else
        {
          s_severity.TraceEvent(TraceEventType.Error, 0, "AddBitmapFromFile: category {0} doesn't exist", category);
        }
      }
    }

    public static void AddImagesFromSubDirs(ImageCategory category, int recursiveDepth)
    {
      // Registration comes first, so the category stays registered, empty, even when the root
      // check below throws.
      CreateImageCategory(category);

      var rootDir = new DirectoryInfo(s_rootDirs[category]);
      if (!rootDir.Exists)
        throw new InvalidOperationException("Image root directory '" + rootDir.FullName + "' does not exist.");

      // The lock is held for the whole walk and every decode, so GetImage calls on other threads
      // wait until loading finishes.
      lock (s_imageCaches)
      {
        ImageCategoryCache imageCache;
        s_imageCaches.TryGetValue(category, out imageCache);
        AddImagesFromDir(rootDir, imageCache, recursiveDepth);
      }
    }

    /// <summary>
    /// recursiveDepth counts levels below dir: 0 loads only dir's own files, 1 also loads its
    /// immediate subdirectories. Subdirectories are loaded before dir's own files.
    /// </summary>
    private static void AddImagesFromDir(DirectoryInfo dir, ImageCategoryCache cache, int recursiveDepth)
    {
      s_severity.TraceEvent(TraceEventType.Verbose, 0, "RecursivelyAddSubdirImages called with \"{0}\"", dir.FullName);

      if (recursiveDepth > 0)
      {
        recursiveDepth--;
        foreach (var subdir in dir.GetDirectories())
        {
          AddImagesFromDir(subdir, cache, recursiveDepth);
        }
      }
      AddImages(cache, dir);
    }

    private static void AddImages(ImageCategoryCache cache, DirectoryInfo dir)
    {
      // FileInfo.Extension includes the dot, matching the form of the entries in the extension
      // set.
      foreach (var file in dir.GetFiles().Where(t => AllowedImageExtns.Contains(t.Extension)))
      {
        try
        {
          cache.AddImage(file.FullName);
        }
        catch (Exception exception)
        {
          s_severity.TraceEvent(TraceEventType.Error, 0, "AddImagesFromDir threw {0}", exception);
        }
      }
    }
  }
}
