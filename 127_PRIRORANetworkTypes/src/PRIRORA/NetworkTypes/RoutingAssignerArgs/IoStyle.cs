namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum IoStyle
    {
        None,
        Source,
        Destination,
        Input,
        Output,
        System,
        // The routing view models' (140) query subjects.
        Unknown,
        SignalsRouting,
        NormalizedSubjectIndexedOnOutput,
        NormalizedSubjectIndexedOnInput,
        // The IO style DanteRouting's ROUTables command (050) asks the domains manager for.
        Signal,
        // The styles the ULX-D receivers' channels (154) are built with: analogue inputs, digital outputs.
        Analog,
        Digital,
        // The external I/O the event modules route from and to (196).
        ExternalIo,
        // Subjects that are switched off, which stand for no domain (143's subject mappers);
        // subjects that both send and receive (143's query sessions refresh their subjects on a
        // route); and the I/O style common to a set of domains: local, external, or undetermined
        // where they differ (143's FilteringExtensions).
        Off,
        Bidirectional,
        Local,
        External,
        Undetermined,
        // The setup menu's device views (150): a logical devices list showing both sources and destinations, and a
        // physical device view's style before one is set. Numbered clear of the values above.
        SourcesAndDestinations = 100,
        Default = 101,
    }
}
