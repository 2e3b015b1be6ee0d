/*
 * Collects application view select entries. Each AddToSelectList call replaces any existing entry
 * for the same application name.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [DataContract]
    [ProtoContract]
    public class ApplicationViewSelectListValueEventArgs : ValueEventArgs
    {
        public ApplicationViewSelectListValueEventArgs()
        {
            // Capacity is set to one per ScreenViewMenuRootItem value, but the list stays empty
            // until entries are added.
            ApplicationViewSelectList = new List<ApplicationViewSelectValueEventArgs>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
        }

        /// <summary>
        /// The list of the application views to be shown in selected view
        ///</summary>
        [ProtoMember(1)]
        [DataMember()]
        public List<ApplicationViewSelectValueEventArgs> ApplicationViewSelectList { get; set; }

        public void AddToSelectList(ApplicationViewSelectValueEventArgs displayValue)
        {
            for (int i = 0; i < ApplicationViewSelectList.Count; i++)
            {
                // The match is by ApplicationName only, so the new entry supersedes the old one
                // and goes to the end. For example, [A, B] plus A' becomes [B, A'].
                if (displayValue.ApplicationName == ApplicationViewSelectList[i].ApplicationName)
                {
                    ApplicationViewSelectList.RemoveAt(i);
                    break;
                }
            }

            ApplicationViewSelectList.Add(displayValue);
        }
    }
}
