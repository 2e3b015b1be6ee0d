/*
 * File metadata for a saved path preset: its path regularity plus the list of preset UI sections
 * it covers, which the add methods keep free of duplicates. The single SavedPresetUISection member
 * is obsolete but keeps protobuf tag 1, and the list uses tag 3.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    [DataContract]
    [ProtoContract]
    public class PathPresetFileMetadata : FileMetadata {
        // ctors
        public PathPresetFileMetadata() {
            SavedPresetUISectionList = new List<PresetUISection>();
        }


        // props
        [Obsolete("Superseded by SavedPresetUISectionList")]
        [DataMember, ProtoMember(1)]
        public PresetUISection SavedPresetUISection { get; set; }


        [DataMember, ProtoMember(2)]
        public AssignerRegularity SavedPresetPathRegularity { get; set; }


        [DataMember, ProtoMember(3)]
        public List<PresetUISection> SavedPresetUISectionList { get; private set; }


        // public methods
        public void AddPresetUISectionToList(PresetUISection sectionToAdd) {
            // Contains relies on the section type's equality, so adding an equal section again
            // does nothing, and sections keep the order in which they were first added.
            if( !SavedPresetUISectionList.Contains(sectionToAdd) ) {
                SavedPresetUISectionList.Add(sectionToAdd);
            }
        }


        /// <summary>
        /// Duplicates within sectionsToAdd are also dropped after their first occurrence.
        /// </summary>
        public void AddPresetUISectionsToList(IEnumerable<PresetUISection> sectionsToAdd){
            foreach( var section in sectionsToAdd ){
                AddPresetUISectionToList(section);
            }
        }

        // overrides
        public override string ToString() {
            return string.Format("{0} {1} {2}",
                                 base.ToString(),
                                 SavedPresetPathRegularity,
                                 string.Join(",", SavedPresetUISectionList));
        }
    }
}
