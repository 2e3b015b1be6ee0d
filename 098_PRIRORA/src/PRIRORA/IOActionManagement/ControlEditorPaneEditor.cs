using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.OutputActionLib;

namespace PRIRORA.IOActionManagement
{
    /// <summary>
    /// This class specializes the <see cref="PageOptionsPaneEditor{TActionHost}"/> class for output actions.
    /// </summary>
    /// <typeparam name="TOutputAction">The type of the output action.</typeparam>
    internal abstract class ControlEditorPaneEditor<TOutputAction>
        : PageOptionsPaneEditor<TOutputAction>
        where TOutputAction : OutputAction
    {
    }

}
