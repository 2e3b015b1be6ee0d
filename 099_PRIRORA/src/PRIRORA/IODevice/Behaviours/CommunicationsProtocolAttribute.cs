namespace PRIRORA.IODevice.Behaviours
{
    using System;

    /// <summary>
    /// This attribute is linked to the related RemoTec_All.r command.
    /// The string value assigned to the Title is the CmdInterp r interface command.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CommunicationsProtocolAttribute : Attribute
    {
        private readonly string m_title;

        /// <summary>
        /// The title is stored as given, null included, and AllowMultiple lets one target carry
        /// several commands.
        /// </summary>
        public CommunicationsProtocolAttribute(string title)
        {
            m_title = title;
        }

        public string Title { get { return m_title; } }
    }
}
