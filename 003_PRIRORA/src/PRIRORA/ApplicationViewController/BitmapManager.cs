/*
 * Keeps a persisted on/off switch setting and applies it through the controller's DeleteAddin
 * whenever the hardware is refreshed. The constructor wires a switch assigner function,
 * global-information showfile storage and no grouping. BuildMemory sets the assigner's validity
 * and triggers a refresh. Until BuildMemory has been given true at least once, DeleteAddin
 * receives false whatever value is stored.
 */
using PRIRORA.NetworkTypes;

using PRIRORA.GenericFunctionLib;

namespace PRIRORA.ApplicationViewController
{
    internal class BitmapManager : BoolGenericFunction
    {
        private readonly ApplicationViewController m_applicationViewController;
        private bool m_validTheFirstTime;

        public BitmapManager(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(BoolValueEventArgs.False, false)
        {
            m_applicationViewController = applicationViewController;
            SetFunctions(new SwitchGenericAssignerFunction(
                longLabel, regularity, index, zone,
                new[] {"RCV1", "ResCV", "Restrict CV"},
                this),
                new ShowfileStorageGenericStorage(this,
                    GenericStorageProjectItemType.GlobalInformation),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            if (m_validTheFirstTime)
                m_applicationViewController.DeleteAddin(CurrentBoolValue.BoolValue);
            else
                m_applicationViewController.DeleteAddin(false);
        }

        public void BuildMemory(bool valid)
        {
            // The OR makes the flag a latch: after one call with true, later calls with false no
            // longer force DeleteAddin to false.
            m_validTheFirstTime |= valid;
            GenericAssignerFunction.SetValidity(valid);
            RefreshHardware();
        }
    }
}
