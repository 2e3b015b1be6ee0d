/*
 * Supplies the compressor transfer-function view model with four selectable real-valued controls.
 * It hands each control's real value view model to the base class, and then asks the base to
 * refresh graph validity and colour. Loading into an assigner scope binds the four controls inside
 * a scope extended with "TransferFunction.". The constructor passes 419 to the base constructor.
 */
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Dynamics;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel
{
   public class FpDynamicsSectionCompTransferFunctionViewModel : DynamicsSectionCompTransferFunctionViewModel
   {      
      SelectableRealAssignerControlData m_Threshold;
      SelectableRealAssignerControlData m_Ratio;
      SelectableRealAssignerControlData m_Knee;
      SelectableRealAssignerControlData m_MakeUpGain;

      public SelectableRealAssignerControlData Threshold
      {
         get { return m_Threshold; }
         private set { m_Threshold = value; }
      }

      public SelectableRealAssignerControlData Ratio
      {
         get { return m_Ratio; }
         private set { m_Ratio = value; }
      }

      public SelectableRealAssignerControlData Knee
      {
         get { return m_Knee; }
         private set { m_Knee = value; }
      }

	  public SelectableRealAssignerControlData MakeUpGain
	  {
		  get { return m_MakeUpGain; }
		  private set { m_MakeUpGain = value; }
	  }

      public FpDynamicsSectionCompTransferFunctionViewModel()
         : base(419)
      {
		  AddChildren(Threshold = new SelectableRealAssignerControlData(), Ratio = new SelectableRealAssignerControlData(), Knee = new SelectableRealAssignerControlData(), MakeUpGain = new SelectableRealAssignerControlData());
		  // The base reads values through these RealValueViewModel references rather than through
		  // the wrappers. All four must be set before UpdateGraphOutputValidity and
		  // UpdateGraphColour run below.
		  ThresholdRealVm = Threshold.RealValueViewModel;
         RatioRealVm = Ratio.RealValueViewModel;
         KneeRealVm = Knee.RealValueViewModel;
         MakeUpRealVm = MakeUpGain.RealValueViewModel;
         UpdateGraphOutputValidity();
         UpdateGraphColour();
      }

      public override void LoadInScope(AssignerScope assignerScope)
      {
         // Only the four controls are built in the extended scope, which the using block disposes
         // once they are built.
         using (var scope = assignerScope.Extend("TransferFunction."))
         {
            scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
               { Threshold, "Threshold" },
               { Ratio, "Ratio" },
               { Knee, "Knee" },
		 		{ MakeUpGain, "MakeUpGain" }
            });
         }
      }
   }
}
