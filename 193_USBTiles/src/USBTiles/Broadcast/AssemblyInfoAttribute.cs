namespace USBTiles.Broadcast
{
    using System;

    /// <summary>
    /// Custom AssemblyInfoAttribute class.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The string argument is accepted but never stored or used.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
