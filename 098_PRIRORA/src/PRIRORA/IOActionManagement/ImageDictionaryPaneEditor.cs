using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class is the action host for the <see cref="EventInputAction"/>.
    /// </summary>
    /// <inheritdoc />
    /// <seealso cref="PRIRORA.IOActionManagement.InputActionHost" />
    internal class ImageDictionaryPaneEditor 
        : InputActionHost
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageDictionaryPaneEditor" /> class.
        /// </summary>
        /// <param name="fireHandler">The fire handler.</param>
        public ImageDictionaryPaneEditor(InputAction.FireHandler fireHandler) : base(fireHandler)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if routable.
        /// </summary>
        /// <inheritdoc />
        public override bool IsRoutable => false;

        /// <summary>
        /// Checks if the input action can process the given <see cref="InputActionEventArgs" />.
        /// </summary>
        /// <param name="actionSettings">The input action event arguments.</param>
        /// <returns>True if the settings can be processed</returns>
        public override bool ProcessesSettings(InputActionEventArgs actionSettings)
        {
            // Only event input settings are accepted; anything else, including null, gives false.
            return actionSettings is EventInputActionEventArgs;
        }

        /// <summary>
        /// Gets the routing signal destination.
        /// This actions has none.
        /// </summary>
        /// <value>Always <c>null</c>.</value>
        internal override ITriggerSignalDest RegisterAddin => null;

        #endregion
    }
}
