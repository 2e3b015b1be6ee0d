/*
 * Extension on a linked list of IPerformsInit. It walks from the head and returns the first node
 * whose Name equals the given name by ordinal comparison, or null when no node matches.
 */
using System.Collections.Generic;
using PRIRORA.TalbeVik;

namespace TalbeVik
{
    internal static class SymbolQueue
    {
        public static LinkedListNode<IPerformsInit> ResolveNetwork(this LinkedList<IPerformsInit> list, string name)
        {
            for (LinkedListNode<IPerformsInit> node = list.First; node != null; node = node.Next)
            {
                if (node.Value.Name == name)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
