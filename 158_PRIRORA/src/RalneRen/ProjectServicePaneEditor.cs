/*
 * Assigner control that keeps the latest prepare arguments and the last displayed real value, and
 * exposes them as a nullable integer. Display invokes the callback given at construction on every
 * call.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace RalneRen
{
    internal class ProjectServicePaneEditor : AssignerControl
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("InputTimeControl");

        private readonly Action _prevOptions;
        private PrepareEventArgs prepare;
        private RealValueEventArgs rvea;

        public ProjectServicePaneEditor(string initialValue, AssignerRegularity regularity, int windowsStateDelay, int maxParameterLength, Action prevOptions)
            : base(initialValue, regularity, windowsStateDelay, maxParameterLength)
        {
            _prevOptions = prevOptions;
        }

        public override void Display(ValueEventArgs e)
        {
            // A null or non-real argument leaves rvea null, so the property reports null.
            rvea = e as RealValueEventArgs;
            if ((rvea == null) && (e != null))
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Display for {0} received ValueEventArgs of unsupported type {1}.", this, e.GetType());
            }

            _prevOptions();
        }

        public int? ListEmulatorAndSplitFunction
        {
            get
            {
                int? value = null;
                // A value appears only while the latest prepare is valid and a real value is held.
                if ((prepare != null) && (prepare.OutputValid == OutputValidity.Valid) && (rvea != null))
                {
                    value = Convert.ToInt32(rvea.RealValue);
                }
                return value;
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Storing the arguments before Display(null) lets the property see the invalid state
            // at once.
            prepare = e;

            if (prepare.OutputValid != OutputValidity.Valid)
            {
                // Clears the held real value and still runs the callback.
                Display(null);
            }
        }
    }
}
