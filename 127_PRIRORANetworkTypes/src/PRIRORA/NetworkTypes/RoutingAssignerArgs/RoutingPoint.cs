namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum RoutingPoint
    {
        Invalid,
        Input,
        Input2,
        /// <summary>Where a signal enters the routing (MIDI inputs).</summary>
        Origins,
        /// <summary>Where a signal leaves the routing (MIDI outputs).</summary>
        Destinations,
        /// <summary>A signal source made inside the console (MIDI output actions).</summary>
        Source,
        /// <summary>A GPI destination (GpiIO).</summary>
        Destination,
        /// <summary>A GPI source port (GpiIO).</summary>
        GpiPort,
        /// <summary>A GPO output driver, a destination of GPI signals (GpiIO).</summary>
        OutputSignalDest,
        /// <summary>A Dante transmit channel, a source of Dante audio (181).</summary>
        DanteTx,
        /// <summary>A Dante receive channel, a destination of Dante audio (181).</summary>
        DanteRx,
        // The routing points 196's default routing point label generator names.
        Analog1,
        Analog2,
        CascadeALoop2,
        CascadeALoop3,
        CascadeALoop4,
        CascadeALoop5,
        DefaultInput,
        FxInsertA,
        FxInsertB,
        GateCompKey,
        GateKey,
        KeyIn,
        MainOut,
        MainRecord,
        MonitorOut,
        ReturnFromEq,
        SideChainIn1,
        SideChainIn2,
        TalkbackScSend,
        // The routing points whose dest route names 040's routed domain names server also sends as
        // channel names: a channel's input and its insert output.
        InputDest,
        InsertOutput,
        // An event module's input, a destination of GPI and MIDI signals (196).
        EventInput,
        // The delay's destination point, which the channel details' auto routing (033) targets.
        Delay1,
    }
}
