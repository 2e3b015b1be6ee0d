/*
 * Adds a lookup to linked lists of IPerformsInit that returns the first node whose Name equals the
 * given string, or null if none matches.
 */
using System.Collections.Generic;
using PRIRORA.TalbeVik;

namespace TalbeVik
{
    internal static class OptionsContext
    {
        public static LinkedListNode<IPerformsInit> FindByName(
            this LinkedList<IPerformsInit> subscriptions,
            string filterId)
        {
            // Linear scan from the head, so with duplicate names the earliest node wins.
            for (var node = subscriptions.First; node != null; node = node.Next)
            {
                // String == is ordinal and case-sensitive. A null filterId matches only a node
                // whose Name is null.
                if (node.Value.Name == filterId)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
