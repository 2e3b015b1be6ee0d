/*
 * Wraps one VersionData record and a category string for display. The constructor copies each
 * field into a read-only field, and getter-only properties return those copies. Because the copies
 * are taken once, later changes to the VersionData object do not show here. No property raises
 * change notifications.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework
{
   public class VersionDataViewModel : ViewModel
   {
      private readonly string name;
      private readonly string currentVersion;
      private readonly string requiredVersion;
      private readonly string status;
      private readonly bool updateRequired;
      private readonly int connector;
      private readonly int card;
      private readonly string category;

      public VersionDataViewModel(VersionData versionData, string category)
      {
         name = versionData.Name;
         currentVersion = versionData.CurrentVersion;
         requiredVersion = versionData.RequiredVersion;
         status = versionData.Status;
         updateRequired = versionData.UpdateRequired;
         connector = versionData.Connector;
         card = versionData.Card;
         // The category comes from the caller, not from the record, so the same record can be
         // shown under different categories.
         this.category = category;
      }

      public string Name
      {
         get
         {
            return name;
         }
      }

      public string CurrentVersion
      {
         get
         {
            return currentVersion;
         }
      }

      public string RequiredVersion
      {
         get
         {
            return requiredVersion;
         }
      }

      public string Status
      {
         get
         {
            return status;
         }
      }

      public bool UpdateRequired
      {
         get
         {
            return updateRequired;
         }
      }

      public int Connector
      {
         get
         {
            return connector;
         }
      }

      public int Card
      {
         get
         {
            return card;
         }
      }

      public string Category
      {
         get
         {
            return category;
         }
      }
   }
}
