using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     A list of pairs that takes the two items of a pair in <see cref="Add(T1, T2)"/>.
    /// </summary>
    public class TupleList<T1, T2> : List<Tuple<T1, T2>>
    {
        public void Add(T1 item1, T2 item2)
        {
            Add(new Tuple<T1, T2>(item1, item2));
        }
    }
}
