/*
 * Lets several XAML dictionaries that name the same Source share one loaded instance. The first
 * SharedResourceDictionary for a URI loads it and registers itself with a process-wide manager,
 * and later ones merge that registered instance instead of loading it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIUtils.HelperClasses
{

    public class SharedResourceDictionaryManager
    {
        /// <summary>
        /// Created on first access to Instance; Lazy's default mode builds it only once, even if
        /// threads race.
        /// </summary>
        private static readonly Lazy<SharedResourceDictionaryManager> Lazy = new Lazy<SharedResourceDictionaryManager>(() => new SharedResourceDictionaryManager());

        public static SharedResourceDictionaryManager Instance
        {
            get { return Lazy.Value; }
        }


        private readonly Dictionary<Uri, ResourceDictionary> urlInitialized;

        private SharedResourceDictionaryManager()
        {
            urlInitialized = new Dictionary<Uri, ResourceDictionary>();
        }
        
        /// <summary>
        /// Dictionary.Add throws if the URI is already present, so callers check HasDictionaryByUri
        /// first.
        /// </summary>
        public void AddDictionary(Uri uri, ResourceDictionary dictionary)
        {
            urlInitialized.Add(uri, dictionary);
        }

        public bool HasDictionaryByUri(Uri uri)
        {
            return urlInitialized.ContainsKey(uri);
        }

        public ResourceDictionary GetDictionaryByUri(Uri uri)
        {
            // Throws KeyNotFoundException for an unregistered URI.
            return urlInitialized[uri];
        }
    }

    public class SharedResourceDictionary : ResourceDictionary
    {
        private Uri _sourceUri;

        public SharedResourceDictionary():base()
        {

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Uri Source
        {
            get { return _sourceUri; }
            set
            {
                // In the designer the URI is loaded directly, nothing is cached and _sourceUri
                // stays unset, so the getter returns null there.
                if (ProcessUtil.IsInDesignMode)
                {
                    base.Source = value;
                    return;
                }

                _sourceUri = value;

                if (!SharedResourceDictionaryManager.Instance.HasDictionaryByUri(value))
                {
                    base.Source = value;
                    SharedResourceDictionaryManager.Instance.AddDictionary(value, this);
                }
                else
                {
                    MergedDictionaries.Add(SharedResourceDictionaryManager.Instance.GetDictionaryByUri(value));
                }
            }
        }
    }
}
