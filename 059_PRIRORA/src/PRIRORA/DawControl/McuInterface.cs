/*
 * Builds the two collaborators for one MCU-protocol DAW connection: a McuProtocolHandler given a
 * note-on code lookup chosen by DAW type, and a McuConnectionManager. Both receive this instance
 * as their owner. The lookups are static and shared by every instance, and all four combine one
 * shared base dictionary with per-DAW additions. Dispose forwards to whichever collaborators are
 * currently assigned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public class McuInterface : IDawControlInterface, IDisposable
    {
        private static readonly TraceSource trace = new SeverityTraceSource(nameof(McuInterface), SourceLevels.Warning);

        private static readonly McuMidiCodeDictionary mcuMidiCodeDictionary = new LogicProMcuSharedMidiCodeDictionary();

        /// <summary>
        /// Built once per process; a DAW type missing from this map gets a new fallback lookup on
        /// each call to GetMidiCodeLookupForDawType.
        /// </summary>
        private static readonly Dictionary<DawType, McuNoteOnMidiCodeLookup> mcuProtocolMidiCodeLookupByDaw = new Dictionary<DawType, McuNoteOnMidiCodeLookup>
        {
            { DawType.LogicPro, new McuNoteOnMidiCodeLookup(mcuMidiCodeDictionary, new LogicProMidiCodeDictionaryAdditions()) },
            { DawType.Cubase, new McuNoteOnMidiCodeLookup(mcuMidiCodeDictionary, new CubaseMidiCodeDictionaryAdditions()) },
            { DawType.Ableton, new McuNoteOnMidiCodeLookup(mcuMidiCodeDictionary, new AbletonMidiCodeDictionaryAdditions()) },
            { DawType.StudioOne, new McuNoteOnMidiCodeLookup(mcuMidiCodeDictionary, new StudioOneMidiCodeDictionaryAdditions()) }
        };

        public DawProtocolHandler DawProtocolHandler { get; set; }

        public DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }

        public McuInterface(bool isMaster, DawType dawType, bool useMcuHandshaking = true)
        {
            PriroraAssert.Assert(DawTypeEx.IsMcuProtocolBased(dawType));
            DawProtocolHandler = new McuProtocolHandler(this, GetMidiCodeLookupForDawType(dawType), dawType, isMaster);
            // useMcuHandshaking only sets ShouldProcessHandshakeMessages on the connection manager
            // and defaults to true.
            DawControlProtocolConnectionManager = new global::DawControl.McuConnectionManager(this) { ShouldProcessHandshakeMessages = useMcuHandshaking };
        }

        private static McuNoteOnMidiCodeLookup GetMidiCodeLookupForDawType(DawType dawType)
        {
            if (mcuProtocolMidiCodeLookupByDaw.TryGetValue(dawType, out var result))
            {
                return result;
            }

            trace.TraceEvent(TraceEventType.Error, 0, $"No MIDI message lookup scheme available for {dawType} yet!");
            // Fallback after an Error trace: the base dictionary with null additions, so no
            // DAW-specific codes.
            return new McuNoteOnMidiCodeLookup(mcuMidiCodeDictionary, null);
        }


        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed branch does work. The connection manager is disposed before the
            // protocol handler, and either one is skipped if it is null or doesn't implement
            // IDisposable.
            if (disposing)
            {
                (DawControlProtocolConnectionManager as IDisposable)?.Dispose();
                (DawProtocolHandler as IDisposable)?.Dispose();
            }
        }
        #endregion IDisposable
    }
}
