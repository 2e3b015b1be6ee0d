/*
 * Holds the single shared registry of MIDI output actions; adding a UID that is already present
 * throws ArgumentException, and removing an unknown UID does nothing.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class holds the registered <see cref="MidiOutputAction" /> instances.
    /// </summary>
    /// <inheritdoc />
    internal class SolutionDesignerPaneEditor
        : ControlEditorPaneEditor<MidiOutputAction>
    {

        #region Constructor

        private SolutionDesignerPaneEditor()
        {
        }

        /// <summary>
        /// Lazy's default thread-safe mode runs the private constructor once, so every caller of
        /// UpdateProcess shares the same UID table.
        /// </summary>
        private static readonly Lazy<SolutionDesignerPaneEditor> instance =
            new Lazy<SolutionDesignerPaneEditor>(() => new SolutionDesignerPaneEditor());

        public static SolutionDesignerPaneEditor UpdateProcess => instance.Value;

        #endregion
    }

}
