/*
 * A menu node carrying an effect container, an optional RackEffect and a link to its parent node.
 * It can mark every ancestor as selected, and it can copy itself into an entry for the Recent menu
 * whose label joins the channel mode description and the full rack type name.
 */
using System;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
    public class EffectsMenuListNode : MenuListNode
    {
        private readonly EffectsMenuListNode parent;

        private RackEffect effect;

        private EffectMenuItemContainer container;

        public EffectsMenuListNode(
            string displayString,
            EffectMenuItemContainer itemContainer,
            EffectsMenuListNode parent = null)
            : base(displayString, string.Empty)
        {
            this.ItemContainer = itemContainer;
            this.IsEnabled = true;
            this.parent = parent;
        }

        /// <summary>
        /// Takes the source's container, Effect, enabled state and parent, but none of its
        /// children.
        /// </summary>
        private EffectsMenuListNode(EffectsMenuListNode actor) : base(actor.DisplayString, string.Empty)
        {
            this.ItemContainer = actor.ItemContainer;
            this.Effect = actor.Effect;
            this.IsEnabled = actor.IsEnabled;
            this.parent = actor.parent;
        }

        public RackEffect Effect
        {
            get
            {
                return this.effect;
            }

            set
            {
                this.effect = value;
            }
        }

        public EffectMenuItemContainer ItemContainer
        {
            get
            {
                return this.container;
            }

            private set
            {
                this.container = value;
            }
        }

        /// <summary>
        /// Recurses up the parent chain and selects each ancestor up to the root. The node itself
        /// is not selected.
        /// </summary>
        public void SelectAncestors()
        {
            if (this.parent == null)
            {
                return;
            }

            this.parent.IsSelected = true;
            this.parent.SelectAncestors();
        }

        public EffectsMenuListNode MakeAsRecentMenuItem()
        {
            // Only effect-type leaves can become Recent entries; any other node returns null.
            if (this.ItemContainer is EffectTypeMenuItemContainer == false)
            {
                return null;
            }

            // Node which has all the effect and channel mode parameters
            var recentlyUsedNode = new EffectsMenuListNode(this)
            {
                DisplayString =
                    ChannelModesUtilities.GetChannelModeDescription(this.Effect.ChannelMode)
                    + ":"
                    + Environment.NewLine
                    + EffectsRackTypeNames.FullDisplayName(this.Effect.RackType)
            };

            return recentlyUsedNode;
        }
    }
}
