/*
 * Chooses an ILaw for a prepare event, and the first match wins. It returns null for anything that
 * is not a RealPrepareEventArgs. A forced PositionConverter comes next, then a preferred law that
 * accepts the event, then FaderGainLaw, SpacemapRateLaw and SpacemapSpreadLaw in that order. If
 * none match, it falls back to a PositionConverter.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
    // A helper class to make law initialisation more concise

    public static class LawBuilder
    {
        public static ILaw MakeMeALaw( PrepareEventArgs prepareEventArgs, double maxControlPosition, double minControlPosition = 0, double controlEndZonePercentage = 0.25, bool usePositionConverter = false, ILaw preferredLaw = null )
        {
            var rpes = prepareEventArgs as RealPrepareEventArgs;
            
            if ( rpes == null )
            {
                return null;
            }

            if ( usePositionConverter )
            {
                // controlEndZonePercentage is only passed on in this branch and in the final
                // fallback.
                return new PositionConverter( rpes, maxControlPosition, minControlPosition, controlEndZonePercentage );
            }

            if ( preferredLaw != null )
            {
                if ( preferredLaw.UseMe( rpes ) )
                {
                    // The existing instance is returned as it is, so the control range given to
                    // this call does not rebuild it.
                    return preferredLaw;
                }
                
                // else fall through and try the rest in the order below..
            }
            
            if ( FaderGainLaw.UseMe( rpes ) )
            {
                return new FaderGainLaw( rpes, maxControlPosition, minControlPosition );
            }

            if ( SpacemapRateLaw.UseMe( rpes ) )
            {
                return new SpacemapRateLaw( rpes, maxControlPosition, minControlPosition );
            }

            if ( SpacemapSpreadLaw.UseMe( rpes ) )
            {
                return new SpacemapSpreadLaw( rpes, maxControlPosition, minControlPosition );
            }

            return new PositionConverter( rpes, maxControlPosition, minControlPosition, controlEndZonePercentage );
        }
    }

    // End of file
}
