using System.Runtime.Serialization;

namespace PRIRORA.FrontPanel.AssignerFunctions
{
using NetworkTypes;

    /// <summary>
    /// Data contract so the focus lock state can be saved and restored as part of a project.
    /// </summary>
    [DataContract]
    public class FocusLockModeMemento : ProjectMemento
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FocusLockModeMemento"/> class. 
        /// Constructor for <see cref="FocusLockModeMemento"/>.
        /// </summary>
        public FocusLockModeMemento()
        {
        }

        /// <summary>
        /// Gets or sets whether the FocusLock function is turned on or not
        /// </summary>
        [DataMember]
        public bool IsControlTileLinked { get; set; }
    }
}
