/*
 * Extension helpers that classify a ProxyClientDetails either by its tag name, matched against two
 * fixed default names, or by its component type being AudioServer or FrontPanel.
 */
namespace PRIRORA.ProjectLib
{
    using System;
    using PRIRORA.NetworkTypes;

    public static class ProxyClientDetailsEx
    {
        public const string DefaultASName = "LocalAudioServer1";
        public const string DefaultFPName = "LocalFrontPanel1";

        /// <summary>
        /// The string comparison is ordinal and case-sensitive, so a tag differing only in case
        /// does not match.
        /// </summary>
        public static bool ClientIsMainASOrFP(this ProxyClientDetails details)
        {
            return object.Equals(details.TagName, DefaultASName) || object.Equals(details.TagName, DefaultFPName);
        }
        public static bool IsAudioServerOrFrontPanel(this ProxyClientDetails details)
        {
            return details.Type == ComponentType.AudioServer || details.Type == ComponentType.FrontPanel;
        }
    }
}
