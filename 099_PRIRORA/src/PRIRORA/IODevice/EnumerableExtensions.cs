/*
 * Console helper that writes each item of a sequence on its own indented line, printing null items
 * as "null".
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.IODevice
{
    public static class EnumerableExtensions
    {
        public static void DisplayOnePerLine(this IEnumerable<object> objects)
        {
            foreach (var o in objects)
            {
                Console.WriteLine(" {0}", o ?? "null");
            }
        }
    }
}
