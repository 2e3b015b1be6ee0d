using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// Serves the console's physical model, the "ConsolePhysicalModel" function that the physical model setting viewers
    /// (160) of the other programs follow: RP120 on a console, DCP12 on a development machine (as the viewer's
    /// default).
    /// </summary>
    public class PhysicalModelManager
    {
        private readonly ReadonlyEnumAssignerFunction<PhysicalModel> physicalModel;

        public PhysicalModelManager()
        {
            var model = TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole
                ? PhysicalModel.RP120
                : PhysicalModel.DCP12;
            physicalModel = new ReadonlyEnumAssignerFunction<PhysicalModel>("ConsolePhysicalModel", AssignerRegularity.Global, 0, 0, model);
        }
    }
}
