/*
 * Holds the single shared registry of GPI input actions. Removing by UID through the inherited
 * store can hand back the action's fire handler before the action is dropped.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class holds the registered <see cref="GpiInputAction"/> instances.
    /// </summary>
    /// <inheritdoc />
    internal sealed class AspectInfoPaneEditor
        : AddinLoaderPaneEditor<GpiInputAction>
    {

        #region Constructor

        private AspectInfoPaneEditor()
        {
        }

        /// <summary>
        /// Lazy defaults to thread-safe initialization, so the private constructor runs once, on
        /// the first read of UpdateProcess.
        /// </summary>
        private static readonly Lazy<AspectInfoPaneEditor> instance =
            new Lazy<AspectInfoPaneEditor>(() => new AspectInfoPaneEditor());

        public static AspectInfoPaneEditor UpdateProcess => instance.Value;

        #endregion

    }

}
