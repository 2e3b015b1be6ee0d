namespace PRIRORA.IODevice
{
	public enum FrameRate
	{
        // Yes, I know these enumeration members are against style guide,
        // but it allows us to use the most simple way in the world to
        // convert between string and int format frame rate arguments.
        _44100  = 44100,
        /// <summary>
        /// Each member's value equals its rate in hertz, so an int converts directly.
        /// </summary>
        _48000  = 48000,
        _88200  = 88200,
        _96000  = 96000,
        _176400 = 176400,
        _192000 = 192000 
	}
}
