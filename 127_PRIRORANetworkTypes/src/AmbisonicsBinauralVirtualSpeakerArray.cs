using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     An enumeration of possible loudspeaker array configurations used when rendering ambisonics to speakers
    ///     or binaural virtual speakers.
    /// </summary>
    public enum AmbisonicsBinauralVirtualSpeakerArray
    {
        /// <summary>
        ///     2D array of 4 evenly distributed loudspeakers - 45 degree diagonal.
        /// </summary>
        [Description("Horizontal 4")] TwoDimRegular4 = 0,

        /// <summary>
        ///     2D array of 8 evenly distributed loudspeakers.
        /// </summary>
        [Description("Horizontal 8")] TwoDimRegular8 = 1,

        /// <summary>
        ///     2D array of 12 evenly distributed loudspeakers
        /// </summary>
        [Description("Horizontal 12")] TwoDimRegular12 = 2,

        /// <summary>
        ///     2D array of 24 evenly distributed loudspeakers
        /// </summary>
        [Description("Horizontal 24")] TwoDimRegular24 = 3,

        /// <summary>
        ///     3D array of 6 loudspeakers positioned at the corners of an octahedron - along main axes
        /// </summary>
        [Description("3D 6 (Octahedron)")] ThreeDimRegular6 = 4,

        /// <summary>
        ///     3D array of 8 loudspeakers positioned at the corners of a cube.
        /// </summary>
        [Description("3D 8 (Cube)")] ThreeDimRegular8 = 5,

        /// <summary>
        ///     3D array of 12 loudspeakers positioned at the corners of an icosahedron.
        /// </summary>
        [Description("3D 12 (Icosahedron)")] ThreeDimRegular12 = 6,
        Diode8SpeakerIrregular,
    }
}
