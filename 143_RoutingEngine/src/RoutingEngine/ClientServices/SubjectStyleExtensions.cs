/*
 * Chooses the SubjectsToDomainsMapper implementation for a subject style, and each call builds a
 * new mapper holding the given session context.
 */
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    static class SubjectStyleExtensions
    {
        public static SubjectsToDomainsMapper CreateSubjectsToDomainsMapper(this SubjectStyle style, ISessionContext context)
        {
            PriroraAssert.Assert(context != null, "context is null");

            switch (style)
            {
                // NotSet throws InvalidOperationException and any unlisted value throws
                // ArgumentOutOfRangeException, so no style falls back to a default mapper.
                case SubjectStyle.NotSet:
                    throw new System.InvalidOperationException("Style of routing must be specified.");
                case SubjectStyle.Single:
                    return new SingleSubjectToDomainsMapper(context);
                case SubjectStyle.Range:
                    return new SubjectRangeToDomainsMapper(context);
                // AddressRange uses ArbitrarySubjectsToDomainsMapper, not the range mapper.
                case SubjectStyle.AddressRange:
                    return new ArbitrarySubjectsToDomainsMapper(context);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
