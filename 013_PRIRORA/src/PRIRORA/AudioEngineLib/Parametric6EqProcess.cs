
/*
 * Sets up a six-band instance of the crossfading EQ base, passing its start slot, message codes
 * and name, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
	// Encapsulates a Parametric 6-band equaliser
    public sealed class Parametric6EqProcess : CrossfadingEqFxProcess
    { 
		// Constructor
        public Parametric6EqProcess(ISendsToConnections connections, int num) : base(
			connections, num, 6, FixedRoutes.PARAMETRIC_EQ_6_START_SLOT, 6200, 6203,
			6205, 6204, 6207,
			6206, 6209, 6208, "6-biquad Parametric EQs")
		{
			Init();
		}
	}
}
