/*
 * Represents one Dante module by its number and a fitted indicator LED, which the constructor
 * creates and registers as a child.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("DanteModule.")]
    public class DanteModuleViewModel : ContainerViewModel, IDanteModuleVm
    {
        private int number;
        private LedAssignerControlViewModel isFitted;

        public DanteModuleViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                IsFitted = new LedAssignerControlViewModel()
            });
        }

        /// <summary>
        /// Number has a public setter because DanteModulesViewModel assigns it in an object
        /// initializer after construction; it stays 0 until then.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        [AssignableControl("IsFitted", "PRIRORA.SB_32_24.DanteModuleParameterId.Fitted")]
        public LedAssignerControlViewModel IsFitted
        {
            get { return isFitted; }
            private set { isFitted = value; }
        }
    }
}
