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
            // Missing XML sections leave the arrays null, so each null array is treated as empty
            // before looping.
            foreach (ScreenSettings screenSetting in this.Screens ?? new ScreenSettings[0])
            {
                screenSetting.Show(preamble + "  ");
                Console.WriteLine();
            }

            Console.WriteLine("{0}Globals:", preamble);
            Console.WriteLine();
            foreach (GlobalSettings globalSetting in this.Globals ?? new GlobalSettings[0])
            {
                globalSetting.Show(preamble + "  ");
                Console.WriteLine();
            }

            Console.WriteLine("{0}Digitizers:", preamble);
            Console.WriteLine();
            foreach (DigitizerSettings digitizerSetting in this.Digitizers ?? new DigitizerSettings[0])
            {
                digitizerSetting.Show(preamble + "  ");
                Console.WriteLine();
            }
        }
    }
}
