using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
    public static class FppoFftFrequencies
    {
        static readonly List<double> binFreqs;

        /// <summary>
        /// Builds 320 bin centre frequencies in ascending order. They are linear with 375 Hz
        /// spacing from 23625 Hz down to 12000 Hz. At each halving point the spacing halves, so the
        /// next span runs at 187.5 Hz steps down to 6000 Hz, and so on.
        /// </summary>
        static FppoFftFrequencies()
        {
            binFreqs = new List<double>();
            double step = 375d;
            double f = 24000;
            double divide = f * 0.5;

            for (int i = 319; i >= 0; i--)
            {
                // simple linear from 375 hz wide to 24 khz with 375 spacing
                f -= step;

                // add to start of list just to keep nice order
                binFreqs.Insert(0, f);

                // logarithmic after this
                if (f == divide && f >= 93.75)
                {
                    divide *= .5;
                    step *= .5;
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the shared table.
        /// </summary>
        public static List<double> BinFreqs { get { return new List<double>(binFreqs); } }
    }
}
