/*
 * Loads lists of predefined names per category from text files and serves them from memory through
 * the shared Instance. Init walks the category names from CategoryNames in sorted order. For each
 * category whose directory exists, it reads that directory's names.txt into the map; a category
 * whose directory is missing gets no entry. Both lookups return nothing until Init has run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.GUIUtils
{
    public class PredefinedPathNames
    {
        private readonly Dictionary<string, List<string>> m_dictCategoryToNames = new Dictionary<string, List<string>>();
        private static readonly PredefinedPathNames ms_instance = new PredefinedPathNames();

        public static PredefinedPathNames Instance
        {
            get { return ms_instance; }
        }

        /// <summary>
        /// Call once: a second call, or a category name listed twice, makes Dictionary.Add throw
        /// for the repeated key.
        /// </summary>
        public void Init()
        {
            var cats = CategoryNames.Instance.MappedCategoryNames;
            cats.Sort();
            foreach (string cat in cats)
            {
                var csvNamesDirectory = new DirectoryInfo(CategoryNames.Instance.GetDirPathFromMappedCategoryName(cat));
                if (csvNamesDirectory.Exists)
                {
                    AddDirectory(csvNamesDirectory, cat);
                }
            }
        }

        private bool IsValidCategory(string category)
        {
            return CategoryNames.Instance.CategoryNameExists(category);
        }

        public IEnumerable<string> GetAllNames()
        {
            var ret = new List<string>();
            foreach (var names in m_dictCategoryToNames.Values)
            {
                ret.AddRange(names.ToList()); // cloned
            }
            return ret;
        }

        public IEnumerable<string> GetNamesForCategory(string category)
        {
            List<string> names;
            // Returns the stored list itself, not a copy; a category without an entry, including
            // one whose directory was missing, gives an empty sequence.
            if (m_dictCategoryToNames.TryGetValue(category, out names))
            {
                return names;
            }
            return Enumerable.Empty<string>();
        }

        private void AddDirectory(DirectoryInfo dir, string category)
        {
            // names.txt holds the names of the category, one name per line
            var fullFilePath = dir.FullName + "\\names.txt";
            if (File.Exists(fullFilePath))
            {
                var names = new List<string>();
                using (StreamReader sr = File.OpenText(fullFilePath))
                {
                    string content;
                    while ((content = sr.ReadLine()) != null)
                    {
                        // Lines that are empty or only whitespace are dropped; other lines are
                        // kept with any surrounding spaces.
                        if (!String.IsNullOrEmpty(content) && !String.IsNullOrWhiteSpace(content))
                            names.Add(content);
                    }
                }
                m_dictCategoryToNames.Add(category, names);
            }
            else
            {
                // empty list - no predefined names for that category
                m_dictCategoryToNames.Add(category, new List<string>());
            }
        }
    }
}
