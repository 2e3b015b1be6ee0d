/*
 * Turns two kinds of incoming hardware-monitor messages into values. The constructor hooks message
 * codes 40 and 66 on a connection, and each handler then reads its message strictly field by field
 * in order. Code 40 yields per-CPU temperatures, which are handed to DspCpuTempsRecvd subscribers.
 * Code 66 is parsed into four sets of alarm thresholds and three lists of SFP status records.
 */
using System;
using System.Collections.Generic;
using AudioEngine;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib
{
    public class DspHardwareMonitorMessageHandler
    {
        /// <summary>
        /// Raised once per code-40 message, with temperatures keyed by CPU position starting at 0.
        /// </summary>
        public event EventHandler<IntFloatDictionaryValueEventArgs> DspCpuTempsRecvd;

        /// <summary>
        /// Binds both handlers to the given connection at construction; the connection itself is
        /// not kept.
        /// </summary>
        internal DspHardwareMonitorMessageHandler(Connection connection)
        {
            connection.RegisterHandler(40, OnCpuTempsReceived);

            connection.RegisterHandler(66, OnDebugInfoReceived);
        }

        void OnCpuTempsReceived(RxMessage reader)
        {
            // The count comes first, and a count of 0 or less skips the loop, so the event still
            // fires with an empty dictionary.
            int numCpus = reader.ReadInt();

            Dictionary<int, float> cpuDic = new Dictionary<int, float>();

            // Temperatures follow in CPU order, so a count of 3 followed by 41.5, 42.0 and 40.8
            // gives {0: 41.5, 1: 42.0, 2: 40.8}.
            for (int i = 0; i < numCpus; ++i)
            {
                float cpuTemp = reader.ReadFloat();
                cpuDic.Add(i, cpuTemp);
            }

            DspCpuTempsRecvd?.Invoke(this, new IntFloatDictionaryValueEventArgs(cpuDic));
        }

        void OnDebugInfoReceived(RxMessage reader)
        {
            AlarmThresholds[] thermalThap = new AlarmThresholds[] { new AlarmThresholds(), new AlarmThresholds(), new AlarmThresholds(), new AlarmThresholds() };

            // Reads exactly four sets, 16 floats in all, before the SFP count; the bound of 3 must
            // match the four-element array above or the reads go out of step.
            for (int t = 0; t <= 3; ++t)
            {
                thermalThap[t].HighAlarm = reader.ReadFloat();
                thermalThap[t].LowAlarm = reader.ReadFloat();
                thermalThap[t].HighWarning = reader.ReadFloat();
                thermalThap[t].LowWarning = reader.ReadFloat();
            }

            // This one count governs all three record blocks below, and each record is one bool
            // plus four floats, so 3 × numSfps records follow the count.
            int numSfps = reader.ReadInt();

            List<SfpStatus> sfpEep = new List<SfpStatus>();
            for (int s = 0; s < numSfps; ++s)
            {
                // The leading bool is stored inverted, so a true read from the message becomes
                // SfpPresent = false.
                sfpEep.Add(new SfpStatus
                {
                    SfpPresent = !reader.ReadBool(),
                    Vcc = reader.ReadFloat(),
                    Temp = reader.ReadFloat(),
                    TxPwr = reader.ReadFloat(),
                    RxPwr = reader.ReadFloat()
                });
            }

            List<SfpStatus> hardwareEep = new List<SfpStatus>();
            for (int h = 0; h < numSfps; ++h)
            {
                hardwareEep.Add(new SfpStatus
                {
                    SfpPresent = !reader.ReadBool(),
                    Vcc = reader.ReadFloat(),
                    Temp = reader.ReadFloat(),
                    TxPwr = reader.ReadFloat(),
                    RxPwr = reader.ReadFloat()
                });

            }

            List<SfpStatus> localEep = new List<SfpStatus>();
            for (int l = 0; l < numSfps; ++l)
            {
                localEep.Add(new SfpStatus
                {
                    SfpPresent = !reader.ReadBool(),
                    Vcc = reader.ReadFloat(),
                    Temp = reader.ReadFloat(),
                    TxPwr = reader.ReadFloat(),
                    RxPwr = reader.ReadFloat()
                });
            }
        }

    }
}
