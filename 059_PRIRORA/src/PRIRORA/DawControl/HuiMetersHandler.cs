using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    ///     Handle the metering messages
    /// </summary>
    public class HuiMetersHandler
    {
        private static readonly SeverityTraceSource Logger =
            new SeverityTraceSource(nameof(HuiMetersHandler), SourceLevels.Error);

        /// <summary>
        /// Static, so duplicate suppression is shared across all meter handlers. Messages from
        /// different instances can cancel each other's repeats or let them through.
        /// </summary>
        private static string _previousLoggingString;

        private readonly HuiProtocolHandler _huiProtocolHandler;
        /// <summary>
        /// Last level per meter. Keys are the channel plus 0 for left or plus 8 for right, so 0 to
        /// 15.
        /// </summary>
        private readonly Dictionary<int, int> _peakMap = new Dictionary<int, int>();

        /// <summary>
        ///     Construct for a specific DAW protocol handler
        /// </summary>
        /// <param name="huiProtocolHandler"></param>
        public HuiMetersHandler(HuiProtocolHandler huiProtocolHandler)
        {
            _huiProtocolHandler = huiProtocolHandler;
        }

        /// <summary>
        ///     Handles the incoming metering message from afterTouch
        /// </summary>
        /// <param name="noteVal">The afterTouch Key</param>
        /// <param name="pressureVal">The afterTouch Value</param>
        public void HandleMeteringMessageFromAfterTouch(int noteVal, int pressureVal)
        {
            //Channel Number for the metering message
            var channelNo = noteVal & 0x07;

            //Left or Right Meter
            var leftMeter = (pressureVal & 0x10) == 0;

            //Peak or Signal
            var peak = (pressureVal & 0x20) != 0;

            //There's an overload on this channel
            var hardkeyOn = (pressureVal & 0x40) != 0;

            //Meter level is 0 to 11
            var level = pressureVal & 0x0f;

            //leftMeter can be left or right. Store 0-7 for left, 8-15 for right.
            var key = channelNo | (leftMeter ? 0 : 8);

            // Identical consecutive meter messages are logged only once to keep the log from
            // flooding while levels hold steady.
            if (Logger.Switch.ShouldTrace(TraceEventType.Information))
            {
                string loggingString =
                    $"MeterMessage chan {channelNo} {(leftMeter ? "L" : "R")} {(peak ? "PK" : "SIG")} Level={level} {(hardkeyOn ? "OVL" : "")}";

                // Equals is used here because the previous string starts as null.
                if (!Equals(loggingString, _previousLoggingString))
                {
                    _previousLoggingString = loggingString;
                    Logger.TraceEvent(TraceEventType.Information, 0, _previousLoggingString);
                }
            }


            //if Peak, simply send out selected message
            if (peak)
            {
                //Send out Meters, taking into account that a peak reading may be lower than a signal reading
                _huiProtocolHandler.InvokeActionHandler(
                    leftMeter ? DawControlMessage.MetersLeftPeak : DawControlMessage.MetersRightPeak, channelNo,
                    new IntDawControlValue(level));

                //get previous peak (or 0 if not found)
                _peakMap.TryGetValue(key, out int currentStoredPeakValue);

                //Peak level on the same scale as the signal value
                var scaledLevel = level != 0 ? level + 1 : 0;

                //New peak value
                if (scaledLevel > currentStoredPeakValue)
                {
                    //Send out Meters
                    _huiProtocolHandler.InvokeActionHandler(
                        leftMeter ? DawControlMessage.MetersLeft : DawControlMessage.MetersRight,
                        channelNo, new IntDawControlValue(scaledLevel));
                }
            }
            else //it is a signal value send out selected message
            {
                //Adjust value to represent -60 dB = 1... (added because without the adjustment no value is represented)
                if (level != 0)
                    level += 1;
                //...and 0dB as 12 (0 dB is the hardkey usually lit as indicator of this level, Pro Tools never sends a 12)
                if (level == 11 && hardkeyOn)
                    level = 12;

                //Send out Meters
                _huiProtocolHandler.InvokeActionHandler(
                    leftMeter ? DawControlMessage.MetersLeft : DawControlMessage.MetersRight,
                    channelNo, new IntDawControlValue(level));

                //Send out Peak/Clip Light
                _huiProtocolHandler.InvokeActionHandler(
                    leftMeter ? DawControlMessage.MetersLeftClip : DawControlMessage.MetersRightClip,
                    channelNo, new BoolDawControlValue(hardkeyOn));

                //keep the peak info in sync
                _peakMap[key] = level;
            }
        }
    }
}
