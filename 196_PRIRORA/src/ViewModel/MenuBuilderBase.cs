using System.Collections.Concurrent;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Shared base for the menu builders. It provides node creation and a shared "None" function
    /// item.
    /// </summary>
    internal abstract class MenuBuilderBase
    {
        protected MenuBuilderBase()
        {

        }

        /// <summary>
        /// One static node shared by every caller. Changes made through any reference are seen
        /// everywhere it is used.
        /// </summary>
        public static readonly MenuListNode versionCollection = new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
            "None",
            string.Empty,
            AssignerRegularity.None,
            0));

        /// <summary>
        /// Creates a plain menu node titled with caption and an empty second argument.
        /// </summary>
        public static MenuListNode NavigateBuilder(string caption)
        {
            return new MenuListNode(caption, "");
        }
    }
}
