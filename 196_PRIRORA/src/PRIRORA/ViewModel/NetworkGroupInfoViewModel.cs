/*
 * Exposes network group details through a lazily created shared instance that copies them from
 * NetworkGroupManager.Instance once, in the constructor. The properties have private setters and
 * raise no change notifications, so the values are a snapshot taken at construction.
 */
using System;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.ViewModel
{
   public class NetworkGroupInfoViewModel : UIFramework.ViewModel
   {
      #region Fields

      /// <summary>
      /// Lazy in its default mode creates the instance on the first Instance access, and only one
      /// instance is created even under concurrent access.
      /// </summary>
      private static readonly Lazy<NetworkGroupInfoViewModel> s_lazy = new Lazy<NetworkGroupInfoViewModel>(() => new NetworkGroupInfoViewModel());

      private bool m_ValidGroupName;
      private string m_GroupName;
      private int m_NetworkGroupIndex;
      private MachineRank m_Rank;
      private bool m_PartOfMultiFppSystem;
      private bool m_IsMainOrStandAlone;

      #endregion

      #region Construction
      
      public NetworkGroupInfoViewModel()
      {
         InitialiseFromNetworkGroupManager();
      }

      public static NetworkGroupInfoViewModel Instance
      {
         get { return s_lazy.Value; }
      }

      #endregion

      #region Properties

      public bool ValidGroupName
      {
         get { return m_ValidGroupName; }
         private set { m_ValidGroupName = value; }
      }

      public string GroupName
      {
         get { return m_GroupName; }
         private set { m_GroupName = value; }
      }

      public int NetworkGroupIndex
      {
         get { return m_NetworkGroupIndex; }
         private set { m_NetworkGroupIndex = value; }
      }

      public MachineRank Rank
      {
         get { return m_Rank; }
         private set { m_Rank = value; }
      }

      public bool PartOfMultiFppSystem
      {
         get { return m_PartOfMultiFppSystem; }
         private set { m_PartOfMultiFppSystem = value; }
      }

      public bool IsMainOrStandAlone
      {
         get { return m_IsMainOrStandAlone; }
         private set { m_IsMainOrStandAlone = value; }
      }

      #endregion

      #region Methods

      private void InitialiseFromNetworkGroupManager()
      {
         try
         {
            var networkGroupManager = NetworkGroupManager.Instance;
            ValidGroupName = networkGroupManager.NetworkGroupValid();
            GroupName = networkGroupManager.GetNetworkGroup();
            NetworkGroupIndex = networkGroupManager.GetNetworkIndex();
            Rank = networkGroupManager.GetMachineRank();
            PartOfMultiFppSystem = networkGroupManager.PartOfMultiFppSystem();
            // Derived from Rank rather than queried. For example, MainConsole or Standalone gives
            // true, and any other rank gives false.
            IsMainOrStandAlone = Rank == MachineRank.MainConsole || Rank == MachineRank.Standalone;
         }
         catch(Exception)
         {
            // Only ValidGroupName is reset on failure. Properties assigned before the exception
            // keep their values, and later ones keep their defaults, for example GroupName null
            // and NetworkGroupIndex 0.
            ValidGroupName = false;
         }
      }
      #endregion
   }
}
