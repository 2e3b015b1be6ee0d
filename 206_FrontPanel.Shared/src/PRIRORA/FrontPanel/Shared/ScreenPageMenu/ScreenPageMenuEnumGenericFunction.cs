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
        /// The menu item drives no hardware; its panels follow it through the assigner function.
        /// </summary>
        protected override void UpdateHardware()
        {
        }

        private sealed class MenuItemAssignerFunction : EnumGenericAssignerFunction<TEnum>
        {
            private readonly ScreenPageMenuSetup menu;

            public MenuItemAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                string[] legends, EnumGenericFunction<TEnum> owner, ScreenPageMenuSetup menu)
                : base(name, regularity, regular, index, legends, owner)
            {
                this.menu = menu;
            }

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                ValueEventArgs selected = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);
                if (!ignoreAction && !menu.UserInput(selected))
                {
                    ignoreAction = true;
                }
                return selected;
            }
        }
    }
}
