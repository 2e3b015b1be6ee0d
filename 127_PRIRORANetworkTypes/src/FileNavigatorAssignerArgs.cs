/*
 * Event payload describing a two-pane file browser. For each side (Lhs and Rhs) it holds the
 * directory being browsed, its listed items and the available drives, plus a flag saying whether
 * the browser is enabled. The constructor creates the four lists empty but leaves both browse
 * directories null, which ToString and Show handle. Subtypes are registered with protobuf-net
 * through ProtoInclude tags 100, 238 and 239, which must not reuse this type's own member numbers
 * 1 to 8. ToDisplayString and ToString give a one-line summary, while Show writes a fuller dump to
 * the console.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes {
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(PRIRORA.NetworkTypes.OfflineConfig.OfflineConfigBrowserEventArgs))]
    [ProtoInclude(239, typeof(PRIRORA.NetworkTypes.PatchRoutingArgs.PatchRoutingFileNavigatorAssignerArgs))]
    [ProtoInclude(238, typeof(ProjectNavigatorAssignerArgs))]
    public class FileNavigatorAssignerArgs : ValueEventArgs {
        public FileNavigatorAssignerArgs() {
            LhsDirItems = new List<DirItem>();
            RhsDirItems = new List<DirItem>();
            AvailableLhsDrives = new List<DriveItem>();
            AvailableRhsDrives = new List<DriveItem>();
        }
        //props
        [DataMember]
        [ProtoMember( 1 )]
        public bool BrowserIsEnabled { get; set; }
        
        [DataMember]
        [ProtoMember( 2 )]
        public DirItem LhsBrowseDir { get; set; }
        
        [DataMember]
        [ProtoMember( 3 )]
        public List<DirItem> LhsDirItems { get; set; }
        
        /// <summary>
        /// Superseded by IsServerHighlighted in DirItem
        /// </summary>
        [DataMember]
        [ProtoMember( 4 )]
        [Obsolete("Superseded by IsServerHighlighted in DirItem.")]
        public DirItem HighlightedLhsDirItem { get; set; }
        
        [DataMember]
        [ProtoMember( 5 )]
        public DirItem RhsBrowseDir { get; set; }
        
        [DataMember]
        [ProtoMember( 6 )]
        public List<DirItem> RhsDirItems { get; set; }
        
        [DataMember]
        [ProtoMember( 7 )]
        public List<DriveItem> AvailableLhsDrives { get; set; }
        
        [DataMember]
        [ProtoMember( 8 )]
        public List<DriveItem> AvailableRhsDrives { get; set; }


        public override string ToDisplayString() {
            return ToString();
        }


        public override string ToString() {
            var sb = new StringBuilder();
            // A null browse directory prints as "null", and only each side's full path is shown,
            // e.g. "LhsDir=C:\a,RhstDir=null,UIEnabled=True ".
            sb.AppendFormat(CultureInfo.InvariantCulture, "LhsDir={0},", LhsBrowseDir != null ? LhsBrowseDir.ItemFullPath : "null");
            sb.AppendFormat(CultureInfo.InvariantCulture, "RhstDir={0},", RhsBrowseDir != null ? RhsBrowseDir.ItemFullPath : "null");
            sb.AppendFormat(CultureInfo.InvariantCulture, "UIEnabled={0} ", BrowserIsEnabled);

            return sb.ToString();
        }


        /// <summary>
        /// Each line begins with preamble so that nested dumps can be indented. Items flagged
        /// IsServerHighlighted get a trailing "*", and a null list prints "No items." instead.
        /// </summary>
        public void Show(string preamble) {
            Console.WriteLine("{0}Browser enabled: {1}", preamble, BrowserIsEnabled);
            // A null browse directory prints as an empty value, because composite formatting
            // treats null arguments as empty.
            Console.WriteLine("{0}Lhs Browse Dir: {1}", preamble, LhsBrowseDir);
            Console.WriteLine("{0}Rhs Dir Items:", preamble);
            if (LhsDirItems != null) {
                foreach (DirItem d in LhsDirItems) {
                    Console.WriteLine("  {0}{1} {2}", preamble, d, d.IsServerHighlighted ? "*" : "");
                }
            }else {
                Console.WriteLine("  {0}No items.", preamble);
            }

            Console.WriteLine("{0}Rhs Browse Dir: {1}", preamble, RhsBrowseDir);
            Console.WriteLine("{0}Rhs Dir Items:", preamble);
            if (RhsDirItems != null) {
                foreach (DirItem d in RhsDirItems) {
                    Console.WriteLine("  {0}{1} {2}", preamble, d, d.IsServerHighlighted ? "*" : "");
                }
            }else {
                Console.WriteLine("  {0}No items.", preamble);
            }
        }
    }
}
