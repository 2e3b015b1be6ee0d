using System;
using System.Xml.Serialization;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ScreenConfigurationLib
{
    /// <summary>
    /// Root element deserialized from the screen configuration XML.
    /// </summary>
    public class ScreenConfig
    {
        public ScreenConfig()
        {
        }
        public ScreenSettings[] Screens { get; set; }
        public GlobalSettings[] Globals { get; set; }
        public DigitizerSettings[] Digitizers { get; set; }
 
        /// <summary>
        /// Write information for each monitor to the Console.
        /// </summary>
        /// <param name="preamble">A string each line is preceded with.</param>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Screens:", preamble);
            Console.WriteLine();
            // Each array must be non-null, since missing XML sections leave them null and the loop
            // would throw.
            foreach (ScreenSettings screenSetting in this.Screens)
            {
                screenSetting.Show(preamble + "  ");
                Console.WriteLine();
            }

            Console.WriteLine("{0}Globals:", preamble);
            Console.WriteLine();
            foreach (GlobalSettings globalSetting in this.Globals)
            {
                globalSetting.Show(preamble + "  ");
                Console.WriteLine();
            }

            Console.WriteLine("{0}Digitizers:", preamble);
            Console.WriteLine();
            foreach (DigitizerSettings digitizerSetting in this.Digitizers)
            {
                digitizerSetting.Show(preamble + "  ");
                Console.WriteLine();
            }
        }
    }
}
