/*
 * Init step that, when run, writes its name to the init trace and passes a fixed start-progress
 * percentage to SystemStartSequencerClient.SendStartProgressIfStartedBySss. The name is built once
 * from that percentage and is used for both the trace and Print output.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.SystemStartSequencerClientLib;

namespace PRIRORA.RalneRen.AppInit
{
    public class InitProgressReporter : IPerformsInit
    {
        readonly int m_progressPercent;
        readonly SeverityTraceSource m_initTrace;
        readonly string m_name;

        public InitProgressReporter(SeverityTraceSource initTrace, int progressPercent)
        {
            m_initTrace = initTrace;
            m_progressPercent = progressPercent;
            // The name is fixed at construction, so a reporter for 80 always reads
            // "InitProgressReporter (80%)".
            m_name = String.Format("InitProgressReporter ({0}%)", ProgressPercent);
        }

        SeverityTraceSource InitTrace { get { return m_initTrace; } }
        int ProgressPercent { get { return m_progressPercent; } }

        #region IPerformsInit Members

        public string Name { get { return m_name; } }

        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation(Name);
            SystemStartSequencerClient.SendStartProgressIfStartedBySss(ProgressPercent);
        }

        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            // Writes the prefix then the name as a single line; the prefix defaults to empty.
            stringBuilder.Append(prefix).AppendLine(Name);
        }

        #endregion //IPerformsInit Members


    }
}
