/*
 * A single lazily created builder owns the top-level effects menu list and a persistent "Recent"
 * node. PopulateEffectsListMenu rebuilds the list from a set of channel effects. It first prunes
 * and re-enables Recent entries against that set, then builds one root per channel mode from the
 * category containers, recursing by depth and pruning empty branches. AddOrPromoteRecentItem keeps
 * Recent ordered most recent first and capped at ten entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels
{
    public class EffectsMenuListBuilder
    {
        private const int MaxNumberOfRecentEffects = 10;

        private readonly ObservableCollection<EffectsMenuListNode> effectsMenuItems;

        private EffectsMenuListNode recentMenuItems;

        private EffectsMenuListBuilder()
        {
            this.effectsMenuItems = new ObservableCollection<EffectsMenuListNode>();

            // Recent is held in a field, so it survives Clear and repopulation. It starts disabled
            // until it has entries.
            this.recentMenuItems = new EffectsMenuListNode(
                "Recent",
                new ChannelModeMenuItemContainer(ChannelModes.None),
                null)
                           {
                               IsEnabled = false
                           };
        }

        /// <summary>
        /// Lazy creates the single instance on first access of Instance. The private constructor
        /// stops any other instance being made.
        /// </summary>
        private static readonly Lazy<EffectsMenuListBuilder> s_lazy =
            new Lazy<EffectsMenuListBuilder>(() => new EffectsMenuListBuilder());
        public static EffectsMenuListBuilder Instance => s_lazy.Value;

        public ObservableCollection<EffectsMenuListNode> EffectsMenuListItems => this.effectsMenuItems;

        public void PopulateEffectsListMenu(List<ChannelEffects> effectList)
        {
            // A null list leaves the current menu unchanged.
            if (effectList == null)
            {
                return;
            }

            this.EffectsMenuListItems.Clear();

            var itemsToRemove = new List<EffectsMenuListNode>();
            foreach (EffectsMenuListNode child in this.recentMenuItems.ReadOnlyChildren.Cast<EffectsMenuListNode>())
            {
                // Entries without an Effect are left untouched.
                if (child.Effect == null)
                {
                    continue;
                }

                var effect = child.Effect;
                // A Recent entry stays only if the new list still has its channel mode and its
                // rack type. For example, if mode X has rack R with EffectUnallocated, the entry
                // is enabled; if R has another status, it is disabled; if R is absent, the entry
                // is removed.
                var channelEffect =
                    effectList.FirstOrDefault(te => te.ChannelMode == effect.ChannelMode);
                if (channelEffect == null)
                {
                    itemsToRemove.Add(child);
                    continue;
                }

                var tuple = channelEffect.Effects.ToList()
                    .FirstOrDefault(fx => fx.Item1 == effect.RackType);
                if (tuple == null)
                {
                    itemsToRemove.Add(child);
                    continue;
                }

                child.IsEnabled = tuple.Item2 == EffectStatus.EffectUnallocated;
            }

            // Removal happens after the loop because the children were being enumerated.
            foreach (var recentItem in itemsToRemove)
            {
                this.recentMenuItems.RemoveChild(recentItem);
            }

            // Recent is enabled only if some entries remain after pruning.
            this.recentMenuItems.IsEnabled = this.recentMenuItems.HasSubMenu ? true : false;

            // Roots follow the order of effectList, and Recent is added directly after the None
            // root. Without a None channel mode, Recent is not added.
            foreach (var currentEffect in effectList)
            {
                var menuListNode = this.ResolveTreeNode(currentEffect);
                if (menuListNode != null)
                {
                    this.EffectsMenuListItems.Add(menuListNode);
                    if (currentEffect.ChannelMode == ChannelModes.None)
                    {
                        this.EffectsMenuListItems.Add(this.recentMenuItems);
                    }
                }
            }
        }

        private EffectsMenuListNode ResolveTreeNode(ChannelEffects channelEffect)
        {
            var rootNode =
                new EffectsMenuListNode(
                    ChannelModesUtilities.GetChannelModeDescription(channelEffect.ChannelMode),
                    new ChannelModeMenuItemContainer(channelEffect.ChannelMode));
            // The None mode becomes a leaf labelled "None" with an empty RackEffect and no
            // children, so it is never dropped.
            if (channelEffect.ChannelMode == ChannelModes.None)
            {
                rootNode.DisplayString = "None";
                rootNode.Effect = new RackEffect();
                return rootNode;
            }

            var containers = EffectCategoryFilter.GetChildContainers(channelEffect.ChannelMode);
            this.RecursiveAddChildren(rootNode, containers, channelEffect, 0);
            // A root with no children is dropped, so channel modes with nothing to offer do not
            // appear.
            if (rootNode.ReadOnlyChildren.Count == 0)
            {
                return null;
            }

            return rootNode;
        }

        /// <summary>
        /// Walks containers in order. Each type container adds one leaf per tuple returned for that
        /// type. Each category container becomes a submenu that recurses at depth + 1, and it is
        /// skipped if it turns out empty.
        /// </summary>
        private void RecursiveAddChildren(
            EffectsMenuListNode parentNode,
            IEnumerable<EffectMenuItemContainer> containerList,
            ChannelEffects channelEffect,
            int depth)
        {
            foreach (var container in containerList)
            {
                if (container is EffectTypeMenuItemContainer)
                {
                    var testcontainer = container as EffectTypeMenuItemContainer;
                    var tupleList = EffectCategoryFilter.GetEffectTypeData(
                        channelEffect.Effects,
                        testcontainer.Type);

                    foreach (var tuple in tupleList)
                    {
                        parentNode.AddChild(
                            this.TupleToMenuListNode(channelEffect.ChannelMode, tuple, testcontainer, parentNode));
                    }

                    // Skips the category check once the container has been handled as an effect
                    // type.
                    continue;
                }

                if (container is EffectCategoryMenuItemContainer)
                {
                    var testcontainer = container as EffectCategoryMenuItemContainer;
                    var effectMenuListNode = this.CreateSubMenuListNode(testcontainer, depth, channelEffect, parentNode);
                    if (effectMenuListNode != null)
                    {
                        parentNode.AddChild(effectMenuListNode);
                    }
                }
            }
        }

        private EffectsMenuListNode TupleToMenuListNode(
            ChannelModes channelMode,
            Tuple<EffectStatus, int> tuple,
            EffectTypeMenuItemContainer container,
            EffectsMenuListNode parent)
        {
            // A leaf is enabled only when its status is EffectUnallocated. Its RackEffect records
            // the rack type, the channel mode, the block count from Item2 and that mode's format
            // id.
            var menuListNode = new EffectsMenuListNode(
                EffectsRackTypeNames.MenuContextDisplayName(container.Type),
                container,
                parent)
            {
                IsEnabled = (tuple.Item1 == EffectStatus.EffectUnallocated),
                Effect =
                    new RackEffect
                    {
                        RackType = container.Type,
                        ChannelMode = channelMode,
                        NumBlocks = tuple.Item2,
                        FormatId = ChannelModesUtilities.GetFormatId(channelMode)
                    }
            };
            return menuListNode;
        }

        private EffectsMenuListNode CreateSubMenuListNode(
            EffectCategoryMenuItemContainer container,
            int depth,
            ChannelEffects channelEffect,
            EffectsMenuListNode parent)
        {
            var category = container.Category;
            var childContainer = EffectCategoryFilter.GetChildContainers(category, depth);
            // A category with no child containers at this depth returns null before any node is
            // created.
            if (childContainer.Count == 0)
            {
                return null;
            }

            var node = new EffectsMenuListNode(
                EffectCategoryFilter.DisplayName(category),
                container,
                parent);
            this.RecursiveAddChildren(node, childContainer, channelEffect, depth + 1);

            // A category whose subtree yielded no leaves is discarded, so empty submenus are
            // pruned from the bottom up.
            if (node.ReadOnlyChildren.Count == 0)
            {
                node = null;
            }

            return node;
        }

        /// <summary>
        /// Entries are matched on channel mode and rack type. An existing match is moved to the
        /// front as it is; otherwise a new copy is inserted at the front and Recent is enabled.
        /// </summary>
        public void AddOrPromoteRecentItem(EffectsMenuListNode recentMenuItem)
        {
            var newRecentlyUsed = recentMenuItem.MakeAsRecentMenuItem();
            var currentlyPresent =
                this.recentMenuItems.ReadOnlyChildren.Cast<EffectsMenuListNode>()
                           .FirstOrDefault(
                                x => x.Effect.ChannelMode == newRecentlyUsed.Effect.ChannelMode
                                     && x.Effect.RackType == newRecentlyUsed.Effect.RackType);
            if (this.recentMenuItems.HasSubMenu && currentlyPresent != null)
            {
                this.recentMenuItems.MoveChild(
                    this.recentMenuItems.ReadOnlyChildren.IndexOf(currentlyPresent),
                    0);
            }
            else
            {
                this.recentMenuItems.IsEnabled = true;
                this.recentMenuItems.InsertChild(0, newRecentlyUsed);
            }

            // Each call adds at most one entry. A list already at ten therefore reaches eleven
            // here, and the loop removes the oldest entry at index 10.
            if (this.recentMenuItems.ReadOnlyChildren.Count <= MaxNumberOfRecentEffects)
            {
                return;
            }

            for (var i = MaxNumberOfRecentEffects; i < this.recentMenuItems.ReadOnlyChildren.Count; i++)
            {
                this.recentMenuItems.RemoveChildAtIndex(i);
            }
        }
    }
}
