
/*
 * Abstract mono block that passes its constructor arguments straight to MonoProcessBlock and
 * requires subclasses to supply a double Gain.
 */
namespace PRIRORA.AudioEngineLib
{
    public abstract class FaderProcessBlock : MonoProcessBlock
    {
        protected FaderProcessBlock(ISendsToConnections connections, int num, int setRouteMessageCode, int outputStartSlot)
            : base(connections, num, setRouteMessageCode, outputStartSlot)
        {}

        public abstract double Gain { get; set; }
    }
}
