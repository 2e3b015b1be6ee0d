
/*
 * Sets up a ten-band instance of the crossfading EQ base, passing its start slot, message codes
 * and name, then runs Init.
 */
namespace PRIRORA.AudioEngineLib
{
	// Encapsulates a Parametric 10-band equaliser
	public sealed class Parametric10EqProcess : CrossfadingEqFxProcess
	{
		// Constructor
		public Parametric10EqProcess(ISendsToConnections connections, int num) : base(
			connections, num, 10, FixedRoutes.PARAMETRIC_EQ_10_START_SLOT, 1600, 1603,
			1605, 1604, 1607,
			1606, 1609, 1608, "10-biquad Parametric EQs")
		{
			Init();
		}
    }
}
