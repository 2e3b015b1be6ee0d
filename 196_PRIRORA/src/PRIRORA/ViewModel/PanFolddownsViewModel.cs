/*
 * Holds two pan folddown view models and loads each into the given scope under its own prefix,
 * "Default." or "Alternative.". Both are created in the constructor.
 */
using System.Collections.Generic;

namespace PRIRORA.ViewModel
{
   using PRIRORA.ConfigImportExport;
   using PRIRORA.UIFramework;
   using PRIRORA.UIFramework.Assigner;

   public sealed class PanFolddownsViewModel : ContainerViewModel, ILoadsInAssignerScope
   {
      PanSingleFolddownViewModel m_DefaultPanFolddownViewModel;
      PanSingleFolddownViewModel m_AlternativePanFolddownViewModel;

      public PanSingleFolddownViewModel DefaultPanFolddownViewModel
      {
         get { return m_DefaultPanFolddownViewModel; }
         private set { m_DefaultPanFolddownViewModel = value; }
      }

      public PanSingleFolddownViewModel AlternativePanFolddownViewModel
      {
         get { return m_AlternativePanFolddownViewModel; }
         private set { m_AlternativePanFolddownViewModel = value; }
      }

      public PanFolddownsViewModel()
      {
         AddChildren(DefaultPanFolddownViewModel = new PanSingleFolddownViewModel(), AlternativePanFolddownViewModel = new PanSingleFolddownViewModel());
      }

      public void LoadInScope(AssignerScope assignerScope)
      {
         // ExtendAndLoad receives a scope prefix for each child, so both children's controls are
         // bound under separate names in the same parent scope.
         assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope>()
         {
            { "Default.", DefaultPanFolddownViewModel },
            { "Alternative.", AlternativePanFolddownViewModel }
         });
      }
   }
}
