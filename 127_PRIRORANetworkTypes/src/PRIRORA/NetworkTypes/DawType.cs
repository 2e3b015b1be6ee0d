namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DawType
    {
        // Members are added by the parts that name them.
        // The DAW set on a DAW control port (059 DawControl, 060 DawControl.Assigner): none, the
        // HUI protocol, and the DAWs spoken to over the Mackie Control (MCU) protocol (PYR and PYV
        // are the two Pyramix variants 059 names).
        NoDaw,
        HUI,
        LogicPro,
        Cubase,
        Nuendo,
        Ableton,
        StudioOne,
        ProTools,
        PYR,
        PYV,
    }
}
