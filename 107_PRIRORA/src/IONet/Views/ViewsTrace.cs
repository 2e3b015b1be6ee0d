/*
 * Exposes one shared severity trace source; CreateTagPopup logs a DataContext of the wrong type
 * through it.
 */
namespace IONet.Views
{
    class ViewsTrace
    {
        public ViewsTrace()
        {

        }

        public static readonly System.Diagnostics.TraceSource Source = new PRIRORA.Severity.SeverityTraceSource("IONet.Views.Tagging");
    }
}
