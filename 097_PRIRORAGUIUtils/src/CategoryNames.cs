/*
 * Keeps a map from category display names to the subdirectories of one root folder, built once
 * Init confirms the folder exists. Each subdirectory is listed under the name given for it in the
 * root's map file, which is read through NameMapper, or under its own name when it has no entry.
 * Every query reads that map, so Init must run first; before that the map is null and the members
 * throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.GUIUtils
{
    public class CategoryNames
    {
        /// <summary>
        /// This is the shared instance, but the public constructor still allows separate ones, and
        /// each of those needs its own Init.
        /// </summary>
        private static readonly CategoryNames s_instance = new CategoryNames();

        private Dictionary<string, string> categoryMap;
        private string rootDirPath;

        public CategoryNames()
        {
        }

        public static CategoryNames Instance
        {
            get { return s_instance; }
        }

        public void Init(string rootDirPath)
        {
            // A missing root throws before any field changes, so the results of an earlier scan
            // stay in place.
            if (Directory.Exists(rootDirPath))
            {
                this.rootDirPath = rootDirPath;
                ScanCategories();
            }
            else
            {
                throw new FileNotFoundException("CategoryNames could not scan missing dir: " + rootDirPath);
            }
        }
            
        public List<string> CategoryDirPaths
        {
            get
            {
                // The map values are already full paths from DirectoryInfo.FullName, and
                // Path.Combine returns a rooted second argument unchanged, so this lists absolute
                // directory paths.
                return categoryMap.Values.Select(GetCategoryDirPath).ToList();
            }
        }

        public List<string> UIFilterNames
        {
            get
            {
                // The wildcard name always comes first, followed by the category names in sorted
                // order, for example All, A, B.
                var names = new List<string>() {WildcardName};
                var categoryList = categoryMap.Keys.ToList();
                categoryList.Sort();
                names.AddRange(categoryList);

                return names;
            }
        }

        public List<string> MappedCategoryNames
        {
            get
            {
                return categoryMap.Keys.ToList();
            }
        }

        public bool CategoryNameExists(string name)
        {
            return categoryMap.ContainsKey(name);
        }

        public string GetDirPathFromMappedCategoryName(string catName)
        {
            string origName;
            if (categoryMap.TryGetValue(catName, out origName))
            {
                // The stored value is already a full path, so Combine returns it as is; names not
                // in the map throw instead.
                return Path.Combine(rootDirPath, origName);
            }
            throw new InvalidOperationException("Non-existent category " + catName);
        }
        public const string WildcardName = "All";
        private void ScanCategories()
        {
            categoryMap = new Dictionary<string, string>();
            
            var sortFromFile = NameMapper.LoadMap(Path.Combine(rootDirPath, NameMapper.DefaultMapFileName));

            foreach (var dir in new DirectoryInfo(rootDirPath).EnumerateDirectories())
            {
                if (sortFromFile.ContainsKey(dir.Name))
                {
                    // If two directories end up with the same name, whether through the map file
                    // or otherwise, Add throws and stops the scan.
                    categoryMap.Add(sortFromFile[dir.Name], dir.FullName);
                }
                else
                {
                    categoryMap.Add(dir.Name, dir.FullName);
                }
            }
        }
        private string GetCategoryDirPath(string directoryName)
        {
            return Path.Combine(rootDirPath, directoryName);
        }
    }
}
