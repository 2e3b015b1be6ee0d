using System;
using System.Collections.Generic;

namespace PRIRORA.CmdInterp.ResultOutput
{
    /// <summary>Narrows a listing's items; a listing command passes one to its results source.</summary>
    public delegate IEnumerable<T> Filter<T>(IEnumerable<T> items);

    /// <summary>
    /// Prints a listing command's results.
    /// </summary>
    public static class ResultOutput
    {
        /// <summary>Gives the items a listing command lists, narrowed by the filter (none when null).</summary>
        public delegate T[] GetResults<T>(Filter<T> filter);

        /// <summary>
        /// Results printed between two flushes of the console, so a long listing reaches a telnet
        /// client while it is being printed
        /// </summary>
        public const int BlockSize = 50;

        /// <summary>
        /// Prints each result in blocks of <see cref="BlockSize"/>, then how many there were.
        /// </summary>
        public static void PrintInBlocks<T>( IEnumerable<T> results, Action<T> print )
        {
            var count = 0;
            foreach( var result in results )
            {
                print( result );
                if( ++count % BlockSize == 0 )
                    Console.Out.Flush();
            }
            Console.WriteLine( "{0} found.", count );
        }
    }
}
