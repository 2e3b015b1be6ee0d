/*
 * Supplies the gate transfer-function view model with five controls and passes each to the base
 * class before refreshing graph validity and colour. Threshold, Knee and Depth are selectable
 * wrappers, while Ratio is a plain real control and InvertMode an LED switch. The base therefore
 * receives the wrappers' RealValueViewModel for the first three and the controls themselves for
 * the last two. Loading binds all five inside a scope extended with "TransferFunction.".
 */
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel
{
   public class FpDynamicsSectionGateTransferFunctionViewModel : DynamicsSectionGateTransferFunctionViewModel
   {      
      SelectableRealAssignerControlData m_Threshold;
      SelectableRealAssignerControlData m_Knee;
      SelectableRealAssignerControlData m_Depth;
      RealAssignerControlViewModel m_Ratio;
      LedSwitchAssignerControlViewModel m_InvertMode;

      public SelectableRealAssignerControlData Threshold
      {
         get { return m_Threshold; }
         private set { m_Threshold = value; }
      }

      public SelectableRealAssignerControlData Knee
      {
         get { return m_Knee; }
         private set { m_Knee = value; }
      }

      public SelectableRealAssignerControlData Depth
      {
         get { return m_Depth; }
         private set { m_Depth = value; }
      }

      public RealAssignerControlViewModel Ratio
      {
         get { return m_Ratio; }
         private set { m_Ratio = value; }
      }

      public LedSwitchAssignerControlViewModel InvertMode
      {
         get { return m_InvertMode; }
         private set { m_InvertMode = value; }
      }

      public FpDynamicsSectionGateTransferFunctionViewModel()
         : base(419)
      {
         AddChildren(Threshold = new SelectableRealAssignerControlData(), Knee = new SelectableRealAssignerControlData(), Depth = new SelectableRealAssignerControlData(), Ratio = new RealAssignerControlViewModel(), InvertMode = new LedSwitchAssignerControlViewModel());
         ThresholdRealVm = Threshold.RealValueViewModel;
         KneeRealVm = Knee.RealValueViewModel;
         DepthRealVm = Depth.RealValueViewModel;
         // Ratio and InvertMode have no RealValueViewModel wrapper, so the controls themselves are
         // handed to the base. Like the others, they must be set before the graph update calls.
         RatioRealVm = Ratio;
         InvertModeSwitchVm = InvertMode;
         UpdateGraphOutputValidity();
         UpdateGraphColour();
      }

      public override void LoadInScope(AssignerScope assignerScope)
      {
         // The dictionary keys are the same instances registered as children in the constructor,
         // so each bound control is one the base class already reads from.
         using (var scope = assignerScope.Extend("TransferFunction."))
         {
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
               { Threshold, "Threshold" },
               { Knee, "Knee" },
               { Depth, "Depth" },
               { Ratio, "Ratio" },
               { InvertMode, "InvertMode" }
            });
         }
      }
   }
}
