/*
 * Receives assigner values and forwards the view-visibility ones to an application view
 * controller, tracing every arrival and logging any other argument type as an error.
 */
using System;
using System.Diagnostics;
using PRIRORA.ApplicationViewController.Properties;
using PRIRORA.AssignerLib;
using PRIRORA.CoreExtensions.CoreExtensionsNetworkTypesPartialNameSpace.CoreExtensionsNetworkTypes;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.Severity;
using PRIRORA.Utils;


namespace ApplicationViewController
{
    class TemplateService : AssignerFunction
    {
        readonly PRIRORA.ApplicationViewController.ApplicationViewController valuesHeader;
        /// <summary>
        /// The base gets fixed settings: hidden display, boolean input and output validity and
        /// boolean display units, so only the first four arguments differ between instances.
        /// </summary>
        public TemplateService(string valuesDisposed, AssignerRegularity currentPath, int currentWindow, int parentNames, PRIRORA.ApplicationViewController.ApplicationViewController versionSet)
            : base(valuesDisposed, currentPath, currentWindow, parentNames, DisplayAs.Hidden, null, InputValidity.Booleans, OutputValidity.Boolean, DisplayUnits.Boolean, default(LedColourType), true)
        {
            valuesHeader = versionSet;
        }

        /// <summary>
        /// Static, so all instances write to one shared trace source.
        /// </summary>
        static readonly SeverityTraceSource Trace = new SeverityTraceSource("ApplicationViewVisibilityAssignerFunction");

        protected override void Input(ValueEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Application View visibility received {0}", e);
            // The as cast yields null for any other argument type, which selects the error branch
            // instead of ChangeProject.
            var visibilityArgs = e as ApplicationViewVisibilityValueEventArgs;
            if (visibilityArgs != null)
            {
                valuesHeader.ChangeProject(visibilityArgs);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}", e.ToDisplayString());
            }
        }
    }
}
