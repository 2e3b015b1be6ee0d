using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This abstract class extends <see cref="ActionHost{TInputAction, TInputActionSettings}"/> by already implementing
    /// the <see cref="ProcessesSettings"/> method and never returning true.
    /// </summary>
    /// <typeparam name="TInputAction">The corresponding input action.</typeparam>
    /// <typeparam name="TInputActionSettings">The corresponding input action settings.</typeparam>
    /// <inheritdoc cref="ActionHost{TInputAction,TInputActionSettings}" />
    internal abstract class SettingsIgnoringActionHost<TInputAction, TInputActionSettings>
        : ActionHost<TInputAction, TInputActionSettings>
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsIgnoringActionHost{TInputAction,TInputActionSettings}"/> class.
        /// </summary>
        protected SettingsIgnoringActionHost()
        {
        }

        #endregion

        /// <summary>
        /// Checks if the input action can process the given settings.
        /// </summary>
        /// <param name="actionSettings">The settings instance containing the event data.</param>
        /// <returns>Always <c>false</c>.</returns>
        /// <inheritdoc />
        public override bool ProcessesSettings(TInputActionSettings actionSettings)
        {
            // Hosts built on this class never claim any settings, so routing by settings never
            // selects them.
            return false;
        }
    }

}
