using System.Runtime.CompilerServices;

// The tests call the synergy service through its client.
[assembly: InternalsVisibleTo("SystemStartSequencerSynergyLib.Tests")]
