using System;
using System.Collections.Generic;
using System.Diagnostics;
using RoutingEngine.ClientServices;
using PRIRORA.Routing.Remote;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Provides methods for manipulating <see cref="RoutingSubject"/>s in a range (i.e., a contiguous list of <see cref="RoutingSubject"/> properties).
    /// </summary>
    public static class RoutingSubjectRangeHelpers
    {

        /// <summary>
        /// Returns whether the given list of subjects represents a valid range (besides being contiguous, all subjects must declare the same regularity and I/O style), and upon
        /// failure traces out its own error messages with the provided prefix.
        /// </summary>
        /// <param name="subjects">A list of subjects as a complete range that we must check for validity and implied range</param>
        /// <param name="traceSource">A source for how to trace</param>
        /// <param name="tracePrefix">A prefix that will be applied to every trace</param>
        /// <returns>Whether the first to last subject denotes a valid range</returns>
        public static bool ValidateImpliedRange
            (this IList<RoutingSubject> subjects,
             TraceSource traceSource,
             string tracePrefix)
        {
            UtilsLib.PriroraAssert.Assert(subjects != null, "subjects is null");
            UtilsLib.PriroraAssert.Assert(traceSource != null, "traceSource is null");
            UtilsLib.PriroraAssert.Assert(tracePrefix != null, "tracePrefix is null");

            // An empty list is not a range; it is traced and rejected before the first element is
            // read.
            if (subjects.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Error,
                                       0,
                                       "{0} No subjects provided",
                                       tracePrefix);
                return false;
            }

            // Any subject equal to the None value makes the whole range invalid.
            if (SequenceExtensions.HasAny<RoutingSubject>(subjects, s => s.Equals(Subject.None)))
            {
                traceSource.TraceEvent(TraceEventType.Error,
                                       0,
                                       "{0} One or more provided subjects are invalid",
                                       tracePrefix);
                return false;
            }

            // The first subject sets the IO style and regularity every other subject must share,
            // and the lowest display number allowed.
            var first = SequenceExtensions.FirstNonDefaultOrThrow<RoutingSubject>(subjects);

            foreach (var subject in subjects)
            {
                // Only the first subject is used as the lower bound, so display numbers need not
                // be in ascending order or free of gaps; each one just must not fall below the
                // first.
                if (subject == null || subject.IOStyle != first.IOStyle ||
                    subject.Regularity != first.Regularity ||
                    subject.DisplayNumber < first.DisplayNumber)
                {
                    var message = $"{tracePrefix} Provided range of subjects is invalid";
                    traceSource.TraceEvent(TraceEventType.Error, 0, message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the full contiguous range of subjects between the two given subjects, inclusive
        /// </summary>
        /// <param name="first">The first subject in the range to recreate</param>
        /// <param name="last">The last subject in the range to recreate</param>
        public static IEnumerable<RoutingSubject> BuildContiguousRangeOfSubjects(RoutingSubject first, RoutingSubject last)
        {
            UtilsLib.PriroraAssert.Assert(first != null);
            UtilsLib.PriroraAssert.Assert(last != null);

            // Both ends are inclusive. For example, first 3 and last 7 give 7 - 3 + 1 = 5
            // subjects.
            var count = last.DisplayNumber - first.DisplayNumber + 1;

            // Zero passes this check and gives an empty list, which happens when last is exactly
            // one below first.
            if (count < 0)
            {
                throw new ArgumentException();
            }

            var list = new List<RoutingSubject>(count);
            for (var n = first.DisplayNumber; n < first.DisplayNumber + count; n++)
            {
                // Every built subject takes regularity, routing point and IO style from the first
                // subject; from the last subject only its display number is used.
                list.Add(new RoutingSubject(first.Regularity, n, first.RoutingPoint, first.IOStyle));
            }
            return list;
        }
    }
}
