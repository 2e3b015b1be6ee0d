using PRIRORA.IONet ;
using System ;
using System.Collections.Generic ;
using System.Diagnostics ;

using RoutingEngine.ClientServices;

using PRIRORA.Routing.Remote ;
using PRIRORA.RoutingEngine ;
using PRIRORA.UtilsLib ;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Helpers related to addressed subjects.
    /// </summary>
    public static class AddressedSubjectRangeHelpers
    {
        /// <summary>
        /// Extracts the address fields from each governing subject in the provided list of subjects.
        /// </summary>
        /// <param name="subjects"> The subjects to extract addresses from. </param>
        /// <param name="traceSource"> The trace source to log errors in. </param>
        /// <param name="tracePrefix"> A prefix for error log messages. </param>
        /// <returns>
        /// The constituent addresses of each governing subject in the provided list of subjects.
        /// Null if no subjects are provided or one or more of them is fully masked.
        /// </returns>
        public static Dictionary<AddressedSubject , Address> ExtractAddresses(
            this IList<AddressedSubject> subjects ,
            TraceSource      traceSource ,
            string           tracePrefix)
        {
            PriroraAssert.Assert(subjects    != null , $"{nameof(subjects)} is null") ;
            PriroraAssert.Assert(traceSource != null , $"{nameof(traceSource)} is null") ;
            PriroraAssert.Assert(tracePrefix != null , $"{nameof(tracePrefix)} is null") ;

            if (subjects.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Error  , default ,
                                     "{0} No subjects provided" , tracePrefix) ;
                return null ;
            }

            // One fully masked subject rejects the whole list.
            if (subjects.HasAny(subject => subject.Address.IsFullyMasked))
            {
                traceSource.TraceEvent(TraceEventType.Error  , default ,
                                     "{0} One or more provided subjects are invalid" , tracePrefix) ;
                return null ;
            }

            var addresses = new Dictionary<AddressedSubject , Address>(subjects.Count) ;
            // Equal subjects share a key, so a later duplicate overwrites the earlier entry.
            foreach (var subject in subjects)
                addresses[subject] = subject.Address ;

            return addresses ;
        }

        /// <summary>
        /// Validates that the given subject addresses are valid a valid range.
        /// </summary>
        /// <remarks>
        /// A valid range contains addresses that are not fully
        /// masked and all have the same <see cref="Address.IOStyle"/>.
        /// A range can have any number of elements.
        /// </remarks>
        /// <param name="subjectAddresses"> The subject addresses to validate. </param>
        /// <param name="traceSource"> The trace source to log errors in. </param>
        /// <param name="tracePrefix"> A prefix for error log messages.</param>
        public static bool ValidateRange(
            this IEnumerable<Address> subjectAddresses,
            TraceSource   traceSource ,
            string        tracePrefix)
        {
            // An empty sequence counts as a valid range.
            PriroraAssert.Assert(subjectAddresses != null , "subjectAddress is null") ;
            PriroraAssert.Assert(traceSource      != null , $"{nameof(traceSource)} is null") ;
            PriroraAssert.Assert(tracePrefix      != null , $"{nameof(tracePrefix)} is null") ;

            var ioStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Unknown ;
            var first = true ;

            foreach (var address in subjectAddresses)
            {
                // The first address only sets the IO style and is never checked for a full mask;
                // every later address must not be fully masked and must match that style.
                if (first)
                {
                    ioStyle = address.IOStyle ;
                    first = false ;
                }
                else if (address.IsFullyMasked || address.IOStyle != ioStyle)
                {
                    var msg = $"{tracePrefix} Provided range of subjects is invalid" ;

                    traceSource.TraceEvent(TraceEventType.Error , default , msg) ;
                    return false ;
                }
            }

            return true ;
        }
    }
}
