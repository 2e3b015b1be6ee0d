 /*
  * A switch function labelled "Cal" that starts fader calibration on a background task. Every
  * UpdateHardware call posts a status message and a trace entry, but starts a run only while
  * _functionRunning is true. The flag is set to false before the task starts and back to true only
  * after calibration and device redetection finish without an exception.
  */
 using System;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.StatusBarLib;
using PRIRORA.USBTiles;
using PRIRORA.UtilsLib;

namespace USBTiles
{
    internal class CalibrateFadersSwitchFunction : BoolGenericFunction
    {
        private readonly TileManager _tileManager;
        private bool _functionRunning = true;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CalibrateFadersSwitchFunction", SourceLevels.Information);

        public CalibrateFadersSwitchFunction(string name, AssignerRegularity regularity, int regular, int index, TileManager tileManager)
            : base(BoolValueEventArgs.False)
        {
            // Uses a switch assigner function with no storage and no grouping, and the function's
            // value starts as false.
            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, new []{ "Cal" }, this), new NoGenericStorage(this), new NoGenericGrouping(this));
            _tileManager = tileManager;
        }

        protected override void UpdateHardware()
        {
            StatusBar.SendMessage(new DebugMsgEventArgs("Calibrating faders.", PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Medium));
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested fader calibration");

            if (_functionRunning)
            {
                _functionRunning = false;
                // The task is not awaited; any exception is caught inside UpdateTlv.
                Task.Run(() => UpdateTlv());
            }
        }

        private void UpdateTlv()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("CalibrateFadersSwitchFunction");

                _tileManager.CalibrateFaders();
                PriroraDeviceDetector.PromptRedetection();
                _functionRunning = true;
            }
            catch (Exception e)
            {
                // After an exception the flag stays false, so later presses post the message but
                // start no new run.
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateHardware: {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}
