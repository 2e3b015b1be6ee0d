using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// Orders and merges tag view models so that pinned (top level) tags always come before the
    /// rest, each group sorted by Value.
    /// </summary>
    public static class TagViewModelExtensions
    {
        public static IEnumerable<TagViewModel> OrderByTagName(
            this IEnumerable<TagViewModel> tags)
        {
            return tags.OrderBy(t => t.Value);
        }

        /// <summary>
        /// Yields pinned tags first, then unpinned ones, each ordered by Value; an empty input
        /// yields nothing. Grouping is done eagerly on first enumeration.
        /// </summary>
        public static IEnumerable<TagViewModel> InDisplayOrder(
            this IEnumerable<TagViewModel> tags)
        {
            // Group into pinned and unpinned tags
            var groups = tags.GroupBy(t => t.IsTopLevel).ToArray();

            // Pull out the pinned tags first
            var pinned = groups.FirstOrDefault(g => g.Key);

            if (pinned != null)
            {
                foreach (var tag in pinned.OrderByTagName())
                {
                    yield return tag;
                }
            }

            // Then pull out the others
            var notPinned = groups.FirstOrDefault(g => !g.Key);

            if (notPinned != null)
            {
                foreach (var tag in notPinned.OrderByTagName())
                {
                    yield return tag;
                }
            }
        }

        /// <summary>
        /// Makes targetList match tags in content and order, reusing existing items instead of
        /// clearing, so bound views see only the needed changes. Items are compared with the
        /// default equality of TagViewModel.
        /// </summary>
        public static void Sync(this IList<TagViewModel> targetList, TagViewModel[] tags)
        {
            // Remove anything that isn't in the original tags collection
            foreach (var item in targetList.ToArray().Where(vm => !tags.Contains(vm)))
            {
                // Iterating over a snapshot keeps the removal from changing the collection being
                // enumerated.
                targetList.Remove(item);
            }

            // Insert any new items
            foreach (var entry in tags
                .Select((tag, i) => new { tag, i })
                .Where(entry => !targetList.Contains(entry.tag)))
            {
                // Insert it in the right spot
                if (targetList.Count <= entry.i)
                {
                    // When the list is shorter than the target index, appending keeps the item as
                    // close to its final spot as possible; the reorder pass below fixes the rest.
                    targetList.Add(entry.tag);
                }
                else
                {
                    targetList.Insert(entry.i, entry.tag);
                }
            }

            // Reorder as necessary
            for (var i = 0; i < tags.Count(); i++)
            {
                var tag = tags[i];
                // After removals and inserts both lists hold the same items, so targetList[i]
                // stays in range for every i of tags.
                var index = targetList[i] == tag;

                if (index)
                    continue;

                var currentIndex = targetList.IndexOf(tag);
                // Move by remove then insert; e.g. target [b, a] and tags [a, b]: at i = 0, a
                // moves from 1 to 0, and b then already matches at 1.
                targetList.RemoveAt(currentIndex);
                targetList.Insert(i, tag);
            }
        }

        /// <summary>
        /// Logically insert the given tags in this list, making it appear (to the user) as though
        /// they were inserted in alphabetical order (like a filing cabinet).
        /// This method is aware of the TagViewModel.IsTopLevel property
        /// and will treat those items as top level, similar to Favorites in a file system.
        /// </summary>
        public static void InsertInDisplayOrder(this IList<TagViewModel> targetList, IEnumerable<TagViewModel> tagsToInsert)
        {
            foreach (var tag in tagsToInsert)
            {
                InsertAtDisplayPosition(targetList, tag);
            }
        }

        /// <summary>
        /// Scans from the start of the matching group and inserts before the first item that should
        /// follow the new tag, using ordinal comparison, so the result follows the pinned-first
        /// rule when the list was already in that order.
        /// </summary>
        private static void InsertAtDisplayPosition(IList<TagViewModel> list, TagViewModel tagToInsert)
        {
            var index = (tagToInsert.IsTopLevel)
                ? 0
                : list.TakeWhile(c => c.IsTopLevel).Count();

            while (index < list.Count)
            {
                var showing = list[index];

                // A pinned tag also stops at the first unpinned item, so a pinned tag that sorts
                // after all other pinned tags still lands above the unpinned group.
                if ((tagToInsert.IsTopLevel && !showing.IsTopLevel) ||
                    String.Compare(tagToInsert.Value, showing.Value, StringComparison.Ordinal) < 0)
                {
                    // We've reached a point where we should insert, so do it
                    list.Insert(index, tagToInsert);
                    break;
                }
                ++index; // The tag we're interrogating is sorted before the tag we want to insert
            }

            // Trailing case; append it to the end
            if (index == list.Count)
            {
                // Reached when no item sorted after the tag, including an empty list; after a
                // break, index is below Count and nothing is appended.
                list.Add(tagToInsert);
            }
        }
    }
}
