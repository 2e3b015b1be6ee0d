/*
 * Decodes a 128-byte monitor EDID block into a manufacturer code, manufacturing week and year,
 * physical size, standard timings and detailed timing descriptors. The constructor creates the
 * timing lists and hands the bytes to TestConfig. TestConfig first checks the fixed 8-byte header
 * with FindSolution and the byte checksum with UpdateGroup. If either check fails it writes a
 * message and returns, leaving the properties at their defaults and both lists empty. All
 * properties have private setters, so an instance does not change once constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.ScreenConfigurationLib
{
    public class Edid
    {
        /// <summary>
        /// One standard timing entry; ScreenRatio here is height divided by width, as returned by
        /// ResolveAssistant.
        /// </summary>
        public struct StandardTimingData
        {
            public int HorizontalRes;
            public int VerticalRes;
            public float ScreenRatio;
            public int Frequency;
            public override string ToString()
            {
                return $"({HorizontalRes}x{VerticalRes}) {Frequency}Hz";
            }
        }
        public struct DetailedTimingData
        {
            public int PixelClock;
            public int HorizontalActive;
            public int HorizontalBlanking;
            public int HorizontalSyncOffset;
            public int HorizontalSyncPulseWidth;
            public int HorizontalDisplaySize;
            public int HorizontalBorderPixels;
            public int VerticalActive;
            public int VerticalBlanking;
            public int VerticalalSyncOffset;
            public int VerticalSyncPulseWidth;
            public int VerticalDisplaySize;
            public int VerticalBorderPixels;
            public int GetFrequency()
            {
                // PixelClock is in units of 10 kHz, so it is scaled by 10000 and divided by the
                // total pixels per frame, rounding half away from zero; e.g. clock 14850 with
                // (1920+280) by (1080+45) gives 148500000 / 2475000 = 60. A zero total returns 0
                // instead of dividing by zero.
                var lines = ((HorizontalActive + HorizontalBlanking) * (VerticalActive + VerticalBlanking));
                if (lines != 0)
                {
                    return (int)Math.Round((PixelClock * 10000) / (double)lines, MidpointRounding.AwayFromZero);
                }
                return 0;
            }
        }

        public Edid(byte[] edidData)
        {
            // The lists are created before TestConfig runs because it appends to them; they stay
            // empty if validation fails.
            StandardTiming = new List<StandardTimingData>();
            DetailedTiming = new List<DetailedTimingData>();
            TestConfig(edidData);
        }
        string manufacturer;
        public string Manufacturer
        {
            get { return manufacturer; }
            private set { manufacturer = value; }
        }

        int manufacturingWeek;
        public int ManufacturingWeek
        {
            get { return manufacturingWeek; }
            private set { manufacturingWeek = value; }
        }

        int manufacturingYear;
        public int ManufacturingYear
        {
            get { return manufacturingYear; }
            private set { manufacturingYear = value; }
        }
        int horizontalSize;
        public int HorizontalSize
        {
            get { return horizontalSize; }
            private set { horizontalSize = value; }
        }

        int verticalSize;
        public int VerticalSize
        {
            get { return verticalSize; }
            private set { verticalSize = value; }
        }

        string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            private set { serialNumber = value; }
        }

        string monitorName;
        public string MonitorName
        {
            get { return monitorName; }
            private set { monitorName = value; }
        }

        List<StandardTimingData> standardTiming;
        public List<StandardTimingData> StandardTiming
        {
            get { return standardTiming; }
            private set { standardTiming = value; }
        }

        List<DetailedTimingData> detailedTiming;
        public List<DetailedTimingData> DetailedTiming
        {
            get { return detailedTiming; }
            private set { detailedTiming = value; }
        }

        /// <summary>
        /// Compares the first eight bytes with the fixed EDID header; input shorter than eight
        /// bytes yields a shorter sequence and fails.
        /// </summary>
        private static bool FindSolution(IEnumerable<byte> header)
        {
            byte[] edidHeader = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

            return header.Take(8).SequenceEqual(edidHeader);
        }

        /// <summary>
        /// Sums every byte in the whole array, wrapping at 256; a valid block's checksum byte
        /// brings the total to 0, e.g. if the other bytes sum to 0x1F3 the last must be 0x0D,
        /// giving 0x200, which is 0 as a byte.
        /// </summary>
        private static bool UpdateGroup(Byte[] edid)
        {
            return edid.Aggregate((byte)0, (a, b) => (byte)(a + b)) == 0;
        }
        /// <summary>
        /// Takes bits 7-6 of the second standard timing byte and returns height divided by width,
        /// so the result turns a horizontal resolution into a vertical one; the masked value is 0
        /// to 3, so every input hits a listed case.
        /// </summary>
        private static float ResolveAssistant(byte aspectRatio)
        {
            switch ((aspectRatio & 0xC0) >> 6)
            {
                case 0x00: return 10f / 16f;
                case 0x01: return 3f / 4f;
                case 0x02: return 4f / 5f;
                case 0x03: return 9f / 16f;
                default: return 1f;
            }
        }

        void TestConfig(byte[] edidData)
        {
            if (FindSolution(edidData) == false)
            {
                Console.WriteLine("Failed to match the edid header");
                return;
            }

            if (UpdateGroup(edidData) == false)
            {
                Console.WriteLine("Failed to match the edid checksum");
                return;
            }

            // Three 5-bit letters packed big-endian into bytes 8 and 9; each value 1-26 becomes
            // A-Z by adding 64, e.g. bytes 0x04 0x21 give 1, 1, 1, so "AAA".
            char char1 = (char)(64 + (int)(edidData[8] / 4));
            char char2 = (char)(64 + (int)((edidData[8] & 3) * 8 + (edidData[9] & 0xE0) / 32));
            char char3 = (char)(64 + (int)((edidData[9] & 0x1F)));

            //Manufacturer
            Manufacturer = string.Format("{0}{1}{2}", char1, char2, char3);
            
            //Manufacturing Date
            ManufacturingWeek = edidData[16];
            ManufacturingYear = edidData[17] + 1990;

            //Screen Size
            HorizontalSize = edidData[21];
            VerticalSize = edidData[22];

            //Standard Timing
            for (int i = 0; i < 8; i++)
            {
                // Eight two-byte entries fill bytes 38-53; the pair 0x01 0x01 marks an unused slot
                // and is skipped.
                int offset = 38 + (i * 2);
                if (!(edidData[offset] == 0x01 && edidData[offset + 1] == 0x01))
                {
                    StandardTimingData timing;
                    // Worked entry: bytes 0xD1 0x00 give (209 + 31) * 8 = 1920 wide, ratio 10/16
                    // so 1200 high, and 0 + 60 = 60 Hz from the low six bits.
                    timing.HorizontalRes = (edidData[offset] + 31) * 8;
                    timing.ScreenRatio = ResolveAssistant(edidData[offset + 1]);
                    timing.VerticalRes = (int)(timing.HorizontalRes * timing.ScreenRatio);
                    timing.Frequency = (int)((edidData[offset + 1] & 0x3F) + 60);
                    StandardTiming.Add(timing);
                }
            }

            for (int i = 0; i < 4; i++)
            {

                // Four 18-byte descriptors start at bytes 54, 72, 90 and 108; a zero pixel clock
                // in the first two bytes marks a display descriptor whose tag is byte 3, not a
                // timing.
                int offset = 54 + (i * 18);
                if (edidData[offset] == 0x00 && edidData[offset + 1] == 0x00)
                {
                    //This is not a detailed timing block
                    switch (edidData[offset + 3])
                    {
                        // Tags 0xFA, 0xFB and any unlisted tag are skipped without decoding; only
                        // 0xFF and 0xFC are stored.
                        case 0xFA:
                            continue;
                        case 0xFB:
                            continue;
                        case 0xFF: //Serial Number
                            // The 13 text bytes start at descriptor byte 5; Trim removes the
                            // trailing newline and spaces that pad shorter text.
                            SerialNumber = Encoding.UTF8.GetString(edidData, offset + 5, 13).Trim();
                            continue;
                        case 0xFC: //Monitor Name
                            MonitorName = Encoding.UTF8.GetString(edidData, offset + 5, 13).Trim();
                            continue;
                    }

                    continue;
                }
                //Detailed timings
                DetailedTimingData detailedTimingData;
                // PixelClock is little-endian over bytes 0 and 1. Each 12-bit field joins a low
                // byte with a nibble of a shared byte; e.g. HorizontalActive with byte 2 = 0x80
                // and a high nibble of 7 in byte 4 gives 0x780 = 1920.
                detailedTimingData.PixelClock = (edidData[offset + 1] << 8) | edidData[offset];
                detailedTimingData.HorizontalActive = ((edidData[offset + 4] & 0xF0) << 4) | (edidData[offset + 2]);
                detailedTimingData.HorizontalBlanking = ((edidData[offset + 4] & 0x0F) << 8) | (edidData[offset + 3]);
                detailedTimingData.VerticalActive = ((edidData[offset + 7] & 0xF0) << 4) | (edidData[offset + 5]);
                detailedTimingData.VerticalBlanking = ((edidData[offset + 7] & 0x0F) << 8) | (edidData[offset + 6]);

                // Byte 11 supplies two high bits to each sync field; the horizontal ones become
                // 10-bit values, and the vertical ones take their low four bits from the nibbles
                // of byte 10, giving 6-bit values up to 63.
                detailedTimingData.HorizontalSyncOffset = ((edidData[offset + 11] & 0xC0) << 2) | (edidData[offset + 8]);
                detailedTimingData.HorizontalSyncPulseWidth = ((edidData[offset + 11] & 0x30) << 4) | (edidData[offset + 9]);
                detailedTimingData.VerticalalSyncOffset = ((edidData[offset + 11] & 0x0C) << 2) | ((edidData[offset + 10] & 0xF0) >> 4);
                detailedTimingData.VerticalSyncPulseWidth = ((edidData[offset + 11] & 0x03) << 4) | (edidData[offset + 10] & 0xF);

                detailedTimingData.HorizontalDisplaySize = ((edidData[offset + 14] & 0xF0) << 4) | edidData[offset + 12];
                detailedTimingData.VerticalDisplaySize = ((edidData[offset + 14] & 0x0F) << 8) | edidData[offset + 13];
                detailedTimingData.HorizontalBorderPixels = edidData[offset + 15];
                detailedTimingData.VerticalBorderPixels = edidData[offset + 16];

                DetailedTiming.Add(detailedTimingData);
            }

        }
        /// <summary>
        /// Prints every decoded field to the console; the standard timing height is recomputed from
        /// ScreenRatio as a float, and the pixel clock is printed as stored.
        /// </summary>
        public void DebugEdid()
        {
            Console.WriteLine("Manufacturer       : {0}", Manufacturer);
            Console.WriteLine("Manufacturing Week : {0}", ManufacturingWeek);
            Console.WriteLine("Manufacturing Year : {0}", ManufacturingYear);
            Console.WriteLine("Horizontal Size    : {0}", HorizontalSize);
            Console.WriteLine("Vertical Size      : {0}", VerticalSize);
            Console.WriteLine("Serial             : {0}", SerialNumber);
            Console.WriteLine("Monitor Name       : {0}", MonitorName);

            foreach (var item in StandardTiming)
            {
                Console.WriteLine("----Standard Timing Descriptor----");
                Console.WriteLine("Resolution : {0}x{1} ({2}hz)", item.HorizontalRes, item.HorizontalRes * item.ScreenRatio, item.Frequency);
            }

            foreach (var item in DetailedTiming)
            {
                Console.WriteLine("----Detailed Timing Descriptor----");
                Console.WriteLine("Pixel Clock                 : {0}Mhz", item.PixelClock);
                Console.WriteLine("Horizontal Active           : {0}", item.HorizontalActive);
                Console.WriteLine("Horizontal Blanking         : {0}", item.HorizontalBlanking);

                Console.WriteLine("Horizontal sync offset      : {0}", item.HorizontalSyncOffset);
                Console.WriteLine("Horizontal sync pulse width : {0}", item.HorizontalSyncPulseWidth);

                Console.WriteLine("Horizontal Display Size     : {0}mm", item.HorizontalDisplaySize);
                Console.WriteLine("Horizontal border pixels    : {0}", item.HorizontalBorderPixels);
                Console.WriteLine("Vertical Active             : {0}", item.VerticalActive);
                Console.WriteLine("Vertical Blanking           : {0}", item.VerticalBlanking);

                Console.WriteLine("Vertical sync offset        : {0}", item.VerticalalSyncOffset);
                Console.WriteLine("Vertical sync offset width  : {0}", item.VerticalSyncPulseWidth);

                Console.WriteLine("Vertical Display Size       : {0}mm", item.VerticalDisplaySize);
                Console.WriteLine("Vertical border lines       : {0}", item.VerticalBorderPixels);
            }
        }

        /// <summary>
        /// Builds a StandardTimingData from the first detailed timing, with ScreenRatio as width
        /// over height, e.g. 1920/1080 ≈ 1.78, the inverse of the standard timing ratio. First
        /// throws InvalidOperationException when no detailed timing was decoded, as after a failed
        /// header or checksum check.
        /// </summary>
        public StandardTimingData GetNativeResolution()
        {
            var detailed = this.DetailedTiming.First();

            StandardTimingData nativeTiming;
            nativeTiming.HorizontalRes = detailed.HorizontalActive; 
            nativeTiming.VerticalRes   = detailed.VerticalActive;
            nativeTiming.ScreenRatio   = (float)detailed.HorizontalActive / (float)detailed.VerticalActive;
            nativeTiming.Frequency     = detailed.GetFrequency();
               
            return nativeTiming;
        }
    }
}
