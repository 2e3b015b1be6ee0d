/*
 * Registers a global surface-lock switch function on construction, with DoSurfaceLock as the
 * callback and On as the LED status used when state is received. When the function fires, it shows
 * a message dialog titled "Surface Lock" with global display scope.
 */
#region using

using System;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SurfaceLock
{
    public class SurfaceLockViewModel : UIFramework.ViewModel
    {
		/// <summary>
		/// Constructor
		/// </summary>
        public SurfaceLockViewModel()
        {
	        RegisterSurfaceLockFunction();
        }

	    public void DoSurfaceLock()
		{
			Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(new RequestData(DialogType.Message, "Surface Lock", "Surface Lock") { DialogDisplayScope = NetworkDisplayScope.Global });
		}

	    private void RegisterSurfaceLockFunction()
	    {
		    var name = "SurfaceLock";
		    var regularity = AssignerRegularity.Global;
		    var slot = 0;
		    var regular = 0;
		    var nameArray = new[] { "SLck", "Surface Lock" };
		    Action functionCallback = DoSurfaceLock;
		    LedStatus? ledStatusWhenReceivingState = LedStatus.On;
		    // Slot and regular are both 0 for this global function, and the created object is not
		    // stored by this class.
		    new EventTriggerSwitchAssignerFunction(name, regularity, slot, regular, nameArray, functionCallback, null, null, ledStatusWhenReceivingState);
	    }
    }
}
