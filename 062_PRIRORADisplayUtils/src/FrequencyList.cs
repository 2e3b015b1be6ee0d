/*
 * Holds frequency values. Frequency clamps negative input, and FrequencyList wraps a replaceable
 * list of them.
 */
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    public class Frequency
    {
        public Frequency()
        {
        }

        public Frequency(double value)
        {
            Value = value;
        }

        public double Value
        {
            get => value;
            set
            {
                // Negative input is stored as 0, so setting -5 reads back 0.
                if (value < 0)
                {
                    value = 0;
                }
                this.value = value;
            }
        }

        private double value;
    }

    public class FrequencyList
    {
        public FrequencyList()
        {
            List = new List<Frequency>();
        }

        public List<Frequency> List { get; set; }
    }
}
