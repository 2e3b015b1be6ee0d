/*
 * Holds a fixed, serialisable list of subjects together with their I/O style, selection style,
 * component count, summing-capacity flag and grouping mode, and exposes them as a read-only
 * collection. The fields are readonly and carry both DataContract and protobuf member tags, so
 * both serialisers read the fields directly. The public constructors all lead into the main one,
 * which copies the input into a new list. The private parameterless constructor backs the shared
 * Empty instance with style NotSet and I/O style None, a value the public constructors assert
 * against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.Remote
{
   /// <summary>
   /// IgnoreListHandling makes protobuf-net serialise the tagged fields instead of treating the
   /// type as a list, even though it implements IEnumerable.
   /// </summary>
   [DataContract]
   [ProtoContract(IgnoreListHandling = true)]
   public class SubjectCollection : IDeepCloneable, IReadOnlyCollection<Subject>
   {
      private const GroupingMode DefaultGroupingMode = GroupingMode.Logical;
      [ProtoMember(1)]
      [DataMember]
      private readonly List<Subject> m_subjects;
      [DataMember]
      [ProtoMember(2)]
      private readonly SubjectStyle m_style;
      [DataMember]
      [ProtoMember(3)]
      private readonly ushort m_totalComponentCount;
      [DataMember]
      [ProtoMember(4)]
      private readonly RoutingAssignerArgs.IoStyle m_ioStyle;
      [DataMember]
      [ProtoMember(5)]
      private readonly bool m_containsSubjectWithFullSummingCapacity;
      [DataMember]
      [ProtoMember(6)]
      private readonly GroupingMode m_groupingMode;

      public SubjectCollection(IEnumerable<Subject> subjects,
         RoutingAssignerArgs.IoStyle ioStyle, SubjectStyle style, ushort totalComponentCount = 0,
         bool containsSubjectWithFullSummingCapacity = false,
         GroupingMode groupingMode = DefaultGroupingMode)
      {
         PriroraAssert.Assert(subjects != null, "subjects != null");
         PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.None);
         // Copying keeps later changes to the caller's sequence out of this collection.
         m_subjects = new List<Subject>(subjects);
         m_style = style;
         m_ioStyle = ioStyle;
         m_totalComponentCount = totalComponentCount;
         m_containsSubjectWithFullSummingCapacity = containsSubjectWithFullSummingCapacity;
         m_groupingMode = groupingMode;
      }

      /// <summary>
      /// A null subject gives an empty collection instead of one holding null, and the
      /// summing-capacity flag stays false.
      /// </summary>
      public SubjectCollection(Subject subject,
         RoutingAssignerArgs.IoStyle ioStyle,
         ushort totalComponentCount = 0,
         GroupingMode groupingMode = DefaultGroupingMode)
         : this(subject == null ? new Subject[0] : new[] {subject}, ioStyle,
            SubjectStyle.Single, totalComponentCount, groupingMode: groupingMode)
      {
         PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.None);
      }

      /// <summary>
      /// One subject, of the subject's own I/O style (196's event modules).
      /// </summary>
      public SubjectCollection(Subject subject)
         : this(subject, subject.IOStyle)
      {
      }

      /// <summary>
      /// Subjects taken as one selection (Single), of the first subject's I/O style (196's event
      /// modules).
      /// </summary>
      public SubjectCollection(IEnumerable<Subject> subjects)
         : this(subjects, subjects.First().IOStyle, SubjectStyle.Single)
      {
      }

      /// <summary>
      /// Backs Empty; the component count, summing flag and grouping mode keep the default values
      /// of their types.
      /// </summary>
      SubjectCollection()
      {
         m_subjects = new List<Subject>(0);
         m_style = SubjectStyle.NotSet;
         m_ioStyle = RoutingAssignerArgs.IoStyle.None;
      }

      public static readonly SubjectCollection Empty =
         new SubjectCollection();

      /// <summary>
      /// What this collection represents, e.g., a single subject.
      /// </summary>
      public SubjectStyle Style => m_style;
      public ushort TotalComponentCount => m_totalComponentCount;
      public RoutingAssignerArgs.IoStyle IOStyle => m_ioStyle;
      public bool ContainsSubjectWithFullSummingCapacity => m_containsSubjectWithFullSummingCapacity;
      public GroupingMode GroupingMode => m_groupingMode;

      public override string ToString()
      {
         return m_style + ": " + m_subjects.AsString();
      }

      public object DeepClone()
      {
         // Each subject is cloned through DeepClones, and every other setting is passed on
         // unchanged through the main constructor.
         return new SubjectCollection(m_subjects.DeepClones(), IOStyle, Style, TotalComponentCount, ContainsSubjectWithFullSummingCapacity, GroupingMode);
      }

      public IEnumerator<Subject> GetEnumerator() => m_subjects.GetEnumerator();

      IEnumerator IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      public int Count => m_subjects.Count;

      /// <summary>
      /// Compares the subjects as sets, ignoring order: with equal counts, the subjects shared by
      /// both must number Count, so [a, b] against [b, a] intersects to 2 and returns true.
      /// </summary>
      public bool AreSubjectsEqual(SubjectCollection other)
      {
         PriroraAssert.Assert(other != null, "other is null");
         var count = Count;
         if (other.Count != count)
         {
            return false;
         }
         var setEquals = new HashSet<Subject>(m_subjects);
         setEquals.IntersectWith(other.m_subjects);
         return setEquals.Count == count;
      }
   }
}
