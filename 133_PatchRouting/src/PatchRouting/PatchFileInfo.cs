/*
 * Writes and reads the Information section and section headers. GetInformationRows calls each
 * provider when invoked and returns one single-cell "key=value" row per key. GetDataVersion writes
 * "V{major}.{minor}", which TryParseVersion reads back. FormatSectionHeader wraps a name in
 * brackets, and IsSectionHeader recognises such a cell, optionally requiring a given name.
 */
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PatchRouting
{
    internal static class PatchFileInfo
    {
        /// <summary>
        /// VersionPattern takes one word character, digits, one non-word character and digits, so
        /// "V1.0" gives groups 1 and 0. SectionHeaderPattern takes a word between single non-word
        /// characters, so "[PatchData]" gives PatchData, and names containing spaces never match.
        /// </summary>
        private const string
            VersionPattern = @"^\w(\d+)\W(\d+)$",
            SectionHeaderPattern = @"^\W(\w+)\W$";


        public const string DataVersionKey = "DataVersion",
        SystemNameKey = "SystemName", SystemModelKey = "SystemModel",
        SystemVersionKey = "SystemVersion",
        SystemDateTimeKey = "SystemDateTime";

        /// <summary>
        /// Keys are unique, and rows come out in the dictionary's enumeration order.
        /// </summary>
        private static readonly Dictionary<string, Func<string>> infoProviders
            = new Dictionary<string, Func<string>>()
            {
                { DataVersionKey,
                    GetDataVersion },
                { SystemNameKey,
                    GetSystemName },
                { SystemDateTimeKey,
                    GetSystemDateTime },
                { SystemModelKey,
                    GetSystemModel },
                { SystemVersionKey,
                    GetSystemVersion }
            };


        //----------------------------------------------------------------------
        #region Read

        internal static IEnumerable<string[]> GetInformationRows()
            => infoProviders.Select(
                provider
                    => new string[] {
                            provider.Key +
                                "=" +
                                provider.Value() }).ToList();

        internal static bool TryParseVersion(
            string text,
            out Version version)
        {
            version = null;
            if (text == null)
                return false;

            var match = Regex.Match(
                input: text,
                pattern: VersionPattern);
            // The three groups are the whole match plus major and minor.
            if (!match.Success || match.Groups.Count != 3)
                return false;

            // int.TryParse rejects digit runs too large for an int, so such a version fails to
            // parse.
            if (!int.TryParse(
                    s: match.Groups[1].Value,
                    result: out int major))
                return false;
            if (!int.TryParse(
                    s: match.Groups[2].Value,
                    result: out int minor))
                return false;

            version = new Version(major, minor, 0, 0);
            return true;
        }

        internal static string FormatSectionHeader(string sectionName)
            => "["
                + sectionName
                + "]";

        internal static bool IsSectionHeader(
            string nameString,
            string idString = null)
        {
            var match = Regex.Match(
                input: nameString,
                pattern: SectionHeaderPattern);
            if (!match.Success || match.Groups.Count != 2)
                return false;

            // A null or empty idString accepts any header; FindSection relies on this to find
            // where a section ends.
            if (!string.IsNullOrEmpty(idString) &&
                    !idString.Equals(match.Groups[1].Value))
                return false;

            return true;
        }
        #endregion

        #region Create

        // Version of the patch file data
        private static string GetDataVersion()
        {
            var appVer = PatchFileOptions.CurrentVersion;
            return string.Format(
                format: "V{0}.{1}",
                arg0: appVer.Major,
                arg1: appVer.Minor);
        }

        private static string GetSystemName()
            => ProcessUtil.MachineName;

        private static string GetSystemModel()
            => SystemCapabilitiesViewer.TheCapabilitiesViewer
            .CurrentModel
            .GetValue()
            .ToDescription();

        private static string GetSystemVersion()
            => ProcessUtil.ExecutableFileVersion;

        /// <summary>
        /// Uses local time, not UTC.
        /// </summary>
        private static string GetSystemDateTime()
            => DateTime.Now
            .ToString("yyyy-MM-dd HH:mm:ss");
        #endregion
    }
}
