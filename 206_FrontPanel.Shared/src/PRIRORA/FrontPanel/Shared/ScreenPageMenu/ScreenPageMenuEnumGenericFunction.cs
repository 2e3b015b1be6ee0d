using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.ScreenPageMenu
{
    /// <summary>
    /// A screen page menu's current item. A selection from a panel (through its switches) takes
    /// effect only when the menu accepts it in UserInput; SetValue sets the item without asking.
    /// </summary>
    public class ScreenPageMenuEnumGenericFunction<TEnum> : EnumGenericFunction<TEnum> where TEnum : struct
    {
        public ScreenPageMenuEnumGenericFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, TEnum initialValue, ScreenPageMenuSetup menu)
            : base(new EnumValueEventArgs<TEnum>(initialValue))
        {
            SetFunctions(new MenuItemAssignerFunction(name, regularity, regular, index, legends, this, menu),
                new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// The items that may be selected now: all of them at first. A panel's selection of any other item is
        /// refused (the setup menu, 078, takes pages out while they are not available).
        /// </summary>
        private readonly HashSet<TEnum> allowedValues = new HashSet<TEnum>(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());

        /// <summary>Raised with the items allowed now, each time the set changes.</summary>
        public event EventHandler<EnumHashSetEventArgs<TEnum>> AllowedChangedEvent;

        public void AddAllowedEnumValues(IEnumerable<TEnum> values)
        {
            bool changed = false;
            foreach (TEnum value in values)
            {
                changed |= allowedValues.Add(value);
            }
            if (changed)
            {
                AllowedChangedEvent?.Invoke(this, new EnumHashSetEventArgs<TEnum>(new HashSet<TEnum>(allowedValues)));
            }
        }

        public void RemoveAllowedEnumValues(IEnumerable<TEnum> values)
        {
            bool changed = false;
            foreach (TEnum value in values)
            {
                changed |= allowedValues.Remove(value);
            }
            if (changed)
            {
                AllowedChangedEvent?.Invoke(this, new EnumHashSetEventArgs<TEnum>(new HashSet<TEnum>(allowedValues)));
            }
        }

        /// <summary>
        /// The menu item drives no hardware; its panels follow it through the assigner function.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        private sealed class MenuItemAssignerFunction : EnumGenericAssignerFunction<TEnum>
        {
            private readonly ScreenPageMenuSetup menu;
            private readonly ScreenPageMenuEnumGenericFunction<TEnum> owner;

            public MenuItemAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                string[] legends, ScreenPageMenuEnumGenericFunction<TEnum> owner, ScreenPageMenuSetup menu)
                : base(name, regularity, regular, index, legends, owner)
            {
                this.menu = menu;
                this.owner = owner;
            }

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                ValueEventArgs selected = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
                if (!ignoreAction && selected is EnumValueEventArgs<TEnum> item && !owner.allowedValues.Contains(item.EnumValue))
                {
                    ignoreAction = true;
                }
                if (!ignoreAction && !menu.UserInput(selected))
                {
                    ignoreAction = true;
                }
                return selected;
            }
        }
    }
}
