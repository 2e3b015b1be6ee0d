/*
 * Collects application view display entries, keeping at most one per application name when entries
 * are added through AddToDisplayList.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [DataContract]
    [ProtoContract]
    public class ApplicationViewDisplayListValueEventArgs : ValueEventArgs
    {
        public ApplicationViewDisplayListValueEventArgs()
        {
            // This only preallocates capacity for one entry per ScreenViewMenuRootItem value; the
            // list itself starts empty.
            ApplicationViewDisplayList = new List<ApplicationViewDisplayValueEventArgs>(System.Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
        }

        /// <summary>
        /// The list of the application views to be shown in display view
        ///</summary>
        [ProtoMember(1)]
        [DataMember()]
        public List<ApplicationViewDisplayValueEventArgs> ApplicationViewDisplayList { get; private set; }

        public void AddToDisplayList(ApplicationViewDisplayValueEventArgs displayValue)
        {
            for(int i=0; i<this.ApplicationViewDisplayList.Count; i++)
            {
                // Replacing an entry moves it to the end: adding B' to [A, B, C] gives [A, C, B'].
                // Only the first match is removed, hence the break.
                if(displayValue.ApplicationName == this.ApplicationViewDisplayList[i].ApplicationName)
                {
                    this.ApplicationViewDisplayList.RemoveAt(i);
                    break;
                }
            }
            
            this.ApplicationViewDisplayList.Add(displayValue);
        }
    }
}
