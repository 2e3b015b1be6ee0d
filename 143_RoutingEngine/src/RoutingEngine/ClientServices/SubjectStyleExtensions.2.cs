/*
 * Picks the subjects-to-domains mapper for a session's subject style, building each mapper around
 * the same session context.
 */
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    internal static class SubjectStyleExtensions
    {
        public static SubjectsToDomainsMapper CreateSubjectsMapper
            (this SubjectStyle style, ISessionContext context)
        {
            PriroraAssert.Assert(context != null, "context is null");

            switch (style)
            {
                // This exception surfaces from session start, because CreateSessionContext calls
                // this method while the session is being initialised.
                case SubjectStyle.None:
                    throw new System.InvalidOperationException("Style of routing must be specified.");
                case SubjectStyle.Simple:
                    return new SingleSubjectToDomainsMapper(context);
                case SubjectStyle.Complex:
                    return new SubjectRangeToDomainsMapper(context);
                case SubjectStyle.Symmetrical:
                    return new ArbitrarySubjectsToDomainsMapper(context);
                default:
                    // Any value outside the four named styles, such as one cast from an undefined
                    // integer, throws here.
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
