/*
 * Name lookup that lets InitSection's name-based AddBefore and AddAfter find their anchor node.
 */
namespace TalbeVik
{
    using System.Collections.Generic;
    using PRIRORA.TalbeVik;

    internal static class InitListExtensions
    {
        public static LinkedListNode<IPerformsInit> FindByName(this LinkedList<IPerformsInit> list, string name)
        {
            for (var node = list.First; node != null; node = node.Next)
            {
                if (node.Value.Name == name)
                {
                    // When names repeat, the first match wins.
                    return node;
                }
            }

            // No match gives null, and InitSection then asserts.
            return null;
        }
    }
}
