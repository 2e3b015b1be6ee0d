/*
 * Reads a text file of name pairs into a dictionary and looks names up in it, returning a name
 * unchanged when it has no entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Deals with loading in a name-mapped, eg. for category sorting on the GUI.
    /// </summary>
    public static class NameMapper
    {
        public const string DefaultMapFileName = @"Sort.txt";

        public static Dictionary<string, string> LoadMap(string filePath)
        {
            var map = new Dictionary<string, string>();

            // A missing file gives an empty map rather than an error.
            if (File.Exists(filePath))
            {
                using (StreamReader reader = File.OpenText(filePath))
                {
                    string entry;
                    while ((entry = reader.ReadLine()) != null)
                    {
                        // Ignore blank lines or comments
                        if (!String.IsNullOrEmpty(entry) && !String.IsNullOrWhiteSpace(entry) && entry[0] != '#')
                        {
                            // Fields are split on single spaces, so the line "a b" maps a to b.
                            // Extra fields are ignored, lines with only one field are skipped, and
                            // a later line for the same name overrides an earlier one.
                            var pair = entry.Split(' ');
                            if (pair.Count() >= 2)
                            {
                                string origName = pair[0];
                                string mappedName = pair[1];

                                map[origName] = mappedName;
                            }
                        }
                    }
                }
            }
            return map;
        }

        public static string GetMappedName(Dictionary<string, string> map, string origName)
        {
            string mappedName;
            if (!map.TryGetValue(origName, out mappedName))
            {
                mappedName = origName;
            }
            return mappedName;
        }
    }
}
