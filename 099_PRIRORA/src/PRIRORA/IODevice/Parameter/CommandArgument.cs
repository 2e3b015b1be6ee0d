namespace PRIRORA.IODevice.Parameter
{
	/// <summary>
    /// The command arguments which correspond to the commands in CmdInterp.
    /// </summary>
	public enum CommandArgument
	{
        /// <summary>
        /// The DeviceIoName
        /// e.g. 0, 1-Input, R-AES/EBU-Input
        /// </summary>
		DeviceIoName,

        /// <summary>
        /// The IoStyle
        /// e.g. Input, Output, Action
        /// </summary>
		IoStyle,

        /// <summary>
        /// The IoNumber
        /// e.g. 1, 2, 3, 4
        /// </summary>
		IoNumber,

        /// <summary>
        /// The ParamName
        /// e.g. Gain
        /// </summary>
		ParamName,

        /// <summary>
        /// The Value
        /// e.g. -18, -55.2
        /// </summary>
		Value
	}
}
