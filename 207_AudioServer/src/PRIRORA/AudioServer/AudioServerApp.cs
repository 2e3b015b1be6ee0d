using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.AudioServer
{
    /// <summary>
    /// The audio server's console application: the console framework's sections (telnet and severity,
    /// command interpreter, assigner service, start sequencer) with the steps every audio server program
    /// shares. A program derives from it, names its prompt and port in its parameters and adds its own
    /// elements to the console sections.
    /// </summary>
    public class AudioServerApp : PriroraConsoleApp
    {
        /// <summary>
        /// Composes and runs the early server bootstrap components (<see cref="IServerEarlyBootstrapComponent"/>
        /// exports found beside the executable), before the assigner and the managers exist.
        /// </summary>
        public static void DoEarlyStaticConstruction()
        {
            BootstrapComposition.Run<IServerEarlyBootstrapComponent>(s_trace);
        }

        /// <summary>
        /// Adds the entries every audio server runs once its managers exist: the composition of the server
        /// bootstrap components (<see cref="IServerBootstrapComponent"/> exports of the server's parts), which
        /// runs once, where the program places these entries (between its composition's early and late
        /// preparation).
        /// </summary>
        protected void AddCommonAudioServerEntriesToInitSection(InitSection section)
        {
            section.AddLast(CreateInitElement("Server Bootstrap Components",
                parameters => BootstrapComposition.Run<IServerBootstrapComponent>(s_trace)));
        }
    }
}
