/*
 * Holds the single shared registry of GPI output actions, keyed by UID and re-sorted by each
 * action's SortOn value after every add or removal.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class holds the registered <see cref="GpiOutputAction"/> instances.
    /// </summary>
    /// <inheritdoc />
    internal class DatabaseInvokerPaneEditor
        : ControlEditorPaneEditor<GpiOutputAction>
    {
        #region Constructor

        private DatabaseInvokerPaneEditor()
        {
        }

        /// <summary>
        /// Created on the first read of UpdateProcess; with the default Lazy mode, concurrent first
        /// reads still build only one instance.
        /// </summary>
        private static readonly Lazy<DatabaseInvokerPaneEditor> instance =
            new Lazy<DatabaseInvokerPaneEditor>(() => new DatabaseInvokerPaneEditor());

        public static DatabaseInvokerPaneEditor UpdateProcess => instance.Value;

        #endregion

    }

}
