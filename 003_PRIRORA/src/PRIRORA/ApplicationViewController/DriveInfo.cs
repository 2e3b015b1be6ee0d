/*
 * Keeps a persisted screen selection, with Main as the default and Main and Both left out of the
 * choices, and sends changes to the controller's DeleteTextFile. UpdateHardware compares against a
 * remembered screen, so the controller is called only when the selection differs from the last one
 * handled. BuildMemory records validity, sets the assigner's validity and refreshes.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ApplicationViewController
{
    internal class DriveInfo : EnumGenericFunction<ScreenID>
    {
        private static readonly ScreenID[] ExcludedEnumValues = {ScreenID.Main, ScreenID.Both};

        private static readonly EnumValueEventArgs<ScreenID> DefaultEnumValue =
            new EnumValueEventArgs<ScreenID>(ScreenID.Main);

        private readonly ApplicationViewController m_applicationViewController;
        /// <summary>
        /// Starts as the default Main, so a refresh while the value is still Main makes no
        /// controller call.
        /// </summary>
        private ScreenID m_currentScreenMemory;

        private bool m_validTheFirstTime;

        public DriveInfo(string longLabel, AssignerRegularity regularity, int index, int zone,
            ApplicationViewController applicationViewController)
            : base(DefaultEnumValue, ExcludedEnumValues, false)
        {
            m_applicationViewController = applicationViewController;
            m_currentScreenMemory = CurrentEnumValue.EnumValue;
            SetFunctions(new EnumGenericAssignerFunction<ScreenID>(
                longLabel, regularity, index, zone,
                new[] {"UKS", "User Screen", "User Key Screen Sel"},
                this, DisplayAs.ScreenSelect),
                new ShowfileStorageGenericStorage(this,
                    GenericStorageProjectItemType.GlobalInformation),
                new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            var val = CurrentEnumValue.EnumValue;
            if (val != m_currentScreenMemory)
            {
                m_currentScreenMemory = val;
                // While the last BuildMemory passed false, Main is sent instead of the selection.
                // The memory still stores the real value, so a later BuildMemory(true) with the
                // same selection sends nothing.
                m_applicationViewController.DeleteTextFile(m_validTheFirstTime
                    ? CurrentEnumValue.EnumValue
                    : ScreenID.Main);
            }
        }

        public void BuildMemory(bool valid)
        {
            // This is plain assignment, unlike BitmapManager's latch, so validity can drop back to
            // false and Main is sent again.
            m_validTheFirstTime = valid;
            GenericAssignerFunction.SetValidity(valid);
            RefreshHardware();
        }
    }
}
