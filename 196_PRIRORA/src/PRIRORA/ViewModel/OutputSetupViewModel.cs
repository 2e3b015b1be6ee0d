/*
 * Holds one bus feed-point control and binds it under the name "ChannelOutputDefaultFeedPoint"
 * when loaded into a scope.
 */
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel
{
   public class OutputSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
   {
      BusFeedPointNameAssignerControlViewModel m_ChannelOutputDefaultFeedPoint;

      public BusFeedPointNameAssignerControlViewModel ChannelOutputDefaultFeedPoint
      {
         get { return m_ChannelOutputDefaultFeedPoint; }
         private set { m_ChannelOutputDefaultFeedPoint = value; }
      }

      public OutputSetupViewModel()
      {
         // The control is created and registered as a child here, so it exists before LoadInScope
         // binds it.
         AddChildren(ChannelOutputDefaultFeedPoint = new BusFeedPointNameAssignerControlViewModel());
      }

      public void LoadInScope(AssignerScope assignerScope)
      {
         assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
         {
            { ChannelOutputDefaultFeedPoint, "ChannelOutputDefaultFeedPoint" }
         });
      }
   }
}
