/*
 * Event data carrying a tag string and its associated TagAssignmentData; both are settable and
 * start out null.
 */
namespace Project
{
    using System;
    using System.ServiceModel;
    using PRIRORA.NetworkTypes;
    using PRIRORA.ProjectLib;

    class TagAssignmentEventArgs : System.EventArgs
    {
        private string tag;
        private PRIRORA.ProjectLib.TagAssignmentData data;

        public string Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public PRIRORA.ProjectLib.TagAssignmentData Data
        {
            get { return this.data; }
            set { this.data = value; }
        }
    }
}
