namespace PRIRORA.NorsaRo
{
    /// <summary>
    /// Class to represent the state of a PC mouse for LFA0734 emulation purposes
    /// </summary>
    public class PriroraDeviceMouseState
    {
        private readonly sbyte deltaX;
        private readonly sbyte deltaY;
        /// <summary>
        /// One bit per button: bit 0 is left, bit 1 right, bit 2 middle.
        /// </summary>
        private readonly byte buttonStates;
        /// <summary>
        /// Signed wheel delta in clicks, zero for no rotation; the constructor stores whatever it
        /// is given without range checks.
        /// </summary>
        private readonly sbyte wheel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriroraDeviceMouseState"/> class
        /// </summary>
        /// <param name="dX">Mouse delta X (-127 to +127)</param>
        /// <param name="dY">Mouse delta Y (-127 to +127)</param>
        /// <param name="buttonStates">Mouse button states one bit per button</param>
        /// <param name="scroll">Mouse wheel scroll (-127 to +127)</param>
        public PriroraDeviceMouseState(sbyte dX, sbyte dY, byte buttonStates, sbyte scroll)
        {
            this.deltaX = dX;
            this.deltaY = dY;
            this.buttonStates = buttonStates;
            this.wheel = scroll;
        }

        /// <summary>
        /// Gets mouse's delta X movement. Range -100 to +100.  
        /// I.e. how many clicks the mouse moved horizontally in the X axis. If not moved then value is 0.
        /// </summary>
        public sbyte dX => this.deltaX;

        /// <summary>
        /// Gets mouse's delta Y movement. Range -100 to +100.  
        /// I.e. how many clicks the mouse moved vertically in the Y axis. If not moved then value is 0.
        /// </summary>
        public sbyte dY => this.deltaY;

        /// <summary>
        /// Gets byte value representing the state of the mouse buttons.  Bit 0 Left, 1 Right, 2 Middle etc.
        /// </summary>
        public byte ButtonStates => this.buttonStates;

        /// <summary>
        /// Gets the mouse wheel delta scroll value. Range -100 to +100.   
        /// I.e. how many clicks the mouse wheel was rotated. If not rotated then value is 0.
        /// </summary>
        public sbyte Wheel => this.wheel;

        /// <summary>
        /// Formats the state of the mouse for diganostic purposes
        /// </summary>
        /// <returns>String representing the mosue state</returns>
        public override string ToString()
        {
            return $"MouseState: dx {this.dX}, dy {this.dY}, wheel {this.Wheel}, buttons {this.ButtonStates}";
        }
    }
}
