/*
 * Two concrete dynamics blocks that differ only in the section number, 1 or 2, passed to
 * DynamicsProcess, which uses it to pick their message codes, meters and slots.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
    public class Dynamics1Process : DynamicsProcess
    {
        public Dynamics1Process(ISendsToConnections connections, int blockNum) : base(connections, blockNum, 1)
        {
        }
    }

    public class Dynamics2Process : DynamicsProcess
    {
        public Dynamics2Process(ISendsToConnections connections, int blockNum) : base(connections, blockNum, 2)
        {
        }
    }
}
