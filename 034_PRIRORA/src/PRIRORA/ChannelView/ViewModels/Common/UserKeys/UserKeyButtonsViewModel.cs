/*
 * Builds one switch-and-label child view model per slot of the channel view soft-key group and
 * registers them as panel children. LoadInScope opens a fixed child scope under the caller's scope
 * and loads each button at its own index.
 */
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System.Linq;

namespace PRIRORA.ChannelView.ViewModels.Common.UserKeys
{
   public class UserKeyButtonsViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
   {
      public UserKeyButtonsViewModel()
      {
         // The array length is the slot count of that group, so the button count follows the slot
         // table.
         UserKeyButtons = new SoftKeyLedSwitchAndLabelAssignerControlViewModel[SoftKeyGroupIdUtils.SoftKeySlotIndices[SoftKeyGroupId.ChannelViewGroupId].Count];

         for (int i = 0; i < UserKeyButtons.Length; i++)
         {
            UserKeyButtons[i] = new SoftKeyLedSwitchAndLabelAssignerControlViewModel();
         }

         AddChildren(UserKeyButtons.AsEnumerable());
      }

      private const string AssignerScopeName = "ChannelViewUserButton.";

      private const AssignerRegularity AssignerScopeRegularity = AssignerRegularity.Fixed;

      private const int AssignerScopeIndex = 0;

      SoftKeyLedSwitchAndLabelAssignerControlViewModel[] _userKeyButtons;
      public SoftKeyLedSwitchAndLabelAssignerControlViewModel[] UserKeyButtons
      {
         get { return _userKeyButtons; }
         set { _userKeyButtons = value; }
      }

      public void LoadInScope(AssignerScope assignerScope)
      {
         // The using block disposes the extended scope after every button has loaded.
         using (AssignerScope innerAssignerScope = assignerScope.Extend(AssignerScopeName))
         {
            innerAssignerScope.Regularity = AssignerScopeRegularity;
            innerAssignerScope.Regular = AssignerScopeIndex;

            // Scope indices are one-based while the array is zero-based: with three slots, buttons
            // 0, 1 and 2 load at indices 1, 2 and 3.
            for (int i = 1; i <= UserKeyButtons.Length; i++)
            {
               innerAssignerScope.Index = i;
               UserKeyButtons[i - 1].LoadInScope(innerAssignerScope);
            }
         }
      }
   }
}
