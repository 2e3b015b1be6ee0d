/*
 * Holds global display options filled by XML deserialization and prints them with a
 * caller-supplied prefix.
 */
using System;
using System.Xml.Serialization;

using PRIRORA.UtilsLib;

namespace PRIRORA.ScreenConfigurationLib
{
    public class GlobalSettings
    {
        public GlobalSettings() { }

        /// <summary>
        /// AppNames and Arch serialize as XML attributes; the boolean options remain child
        /// elements.
        /// </summary>
        [XmlAttribute]
        public string AppNames { get; set; }

        [XmlAttribute]
        public Architecture Arch { get; set; }
        public bool FullScreen { get; set; }
        public bool SkipForceNativeResolution { get; set; }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}AppNames \"{1}\"", preamble, this.AppNames);
            Console.WriteLine("{0}Arch {1}", preamble, this.Arch);
            Console.WriteLine("{0}Full Screen {1}", preamble, this.FullScreen);
            Console.WriteLine("{0}Skip forcing native resolution {1}", preamble, this.SkipForceNativeResolution);
        }
    }
}
