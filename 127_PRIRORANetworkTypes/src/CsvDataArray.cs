/*
 * Holds a table of CSV rows as string arrays, pads every row to the width of the longest one, and
 * keeps a position-weighted hash of the whole table. The constructor measures the width first. It
 * then passes each row through AddRowData, which pads the row, wraps it in an ArrayContainer that
 * hashes its cells, and returns that hash to be added to the table total. The private constructors
 * and the serialized hash members let the DataContract and protobuf serializers rebuild an
 * instance with its stored hashes instead of recomputing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Rows of CSV cells, padded to a common number of columns.
    /// </summary>
    [DataContract, ProtoContract]
    public class CsvDataArray {
        // fields
        [DataMember, ProtoMember(1)]
        private int m_hashId;

        [DataMember, ProtoMember(2)]
        private readonly List<ArrayContainer> m_rows = new List<ArrayContainer>();


        // ctors
        public CsvDataArray(List<string[]> rowData) {
            // Max throws InvalidOperationException when rowData is empty, so at least one row is
            // required, and the width must be known before any row is padded.
            NumColumns = rowData.Max(row => row.Length);

            int rowIndex = 1;
            // Each row hash is weighted by the row's 1-based position, so swapped rows give a
            // different total; on int overflow the sum wraps silently in the default unchecked
            // context.
            foreach (string[] row in rowData) {
                m_hashId += rowIndex++ * AddRowData(row);
            }
        }

        private CsvDataArray() {
            m_rows = new List<ArrayContainer>();
        }


        // props
        public int HashId { get { return m_hashId; } }

        /// <summary>
        /// A new outer array is built on each call, but its inner arrays are the stored row arrays
        /// themselves, not copies.
        /// </summary>
        public string[][] Data { get { return m_rows.Select(r => r.TheArray).ToArray(); } }

        public int NumRows { get { return m_rows.Count; } }

        [DataMember, ProtoMember(3)]
        public int NumColumns { get; private set; }


        // private methods
        private int AddRowData(string[] rowData) {
            int originalLength = rowData.Length;
            // Example: with NumColumns 3, {"x"} becomes {"x", "", ""}. Array.Resize makes a new
            // array, so the caller's array is left untouched, while a full-width row is stored as
            // the very array passed in.
            if (originalLength < NumColumns) {
                Array.Resize(ref rowData, NumColumns);
                for (int i = originalLength; i < NumColumns; i++) {
                    rowData[i] = "";
                }
            }

            var container = new ArrayContainer(rowData);
            m_rows.Add(container);
            return container.HashId;
        }


        // overrides
        public override int GetHashCode() {
            return HashId;
        }

        public override string ToString() {
            var sb = new StringBuilder();
            foreach (ArrayContainer row in m_rows) {
                foreach (string cell in row.TheArray) {
                    // Each cell is wrapped in dashes, so the row {"a", ""} prints as "-a---".
                    sb.Append("-" + cell + "-");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }


        // nested class definition
        [DataContract, ProtoContract]
        private class ArrayContainer {
            // ctors
            public ArrayContainer(string[] array) {
                TheArray = array;
                int hash = 0;
                if (TheArray != null) {
                    for (int i = 0; i < TheArray.Length; i++) {
                        // Cell hashes are weighted by 1-based column, so {"a","b"} and {"b","a"}
                        // usually hash differently; a null cell throws NullReferenceException
                        // here, since padding only fills missing trailing cells.
                        hash += TheArray[i].GetHashCode() * (i + 1);
                    }
                }
                HashId = hash;
            }

            /// <summary>
            /// Parameterless constructor for the serializers; it starts with an empty array whose
            /// hash is 0.
            /// </summary>
            public ArrayContainer() : this(Array.Empty<string>()) { }


            // props
            [DataMember, ProtoMember(1)]
            public string[] TheArray { get; private set; }

            [DataMember, ProtoMember(2)]
            public int HashId { get; set; }


            // overrides
            public override int GetHashCode() {
                return HashId;
            }
        }
    }
}
