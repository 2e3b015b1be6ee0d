/*
 * Reduces domains to one IO style. The first domain's style is recorded, and any later domain with
 * a different style returns Undetermined at once. If all agree, the result is Local when that
 * style is Local and External otherwise, which includes an empty sequence.
 */
namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
	using IONet.Domains;
	using System.Collections.Generic;
	using System.Linq;
	using NetworkTypes.RoutingAssignerArgs;

	public static class FilteringExtensions
	{
        public static IoStyle ExtractCommonIoStyle(this IEnumerable<Domain> domains)
		{
			var externalIoStyles = new HashSet<IoStyle>();

			foreach (var domain in domains)
			{
				var externalIoStyle = domain.Address.IOStyle;

                if (externalIoStyles.Count == 0)
				{
					externalIoStyles.Add(externalIoStyle);
				}

                if (!externalIoStyles.Contains(externalIoStyle))
                {
                    return IoStyle.Undetermined;
                }
            }

			return externalIoStyles.Contains(IoStyle.Local) ? IoStyle.Local : IoStyle.External;
		}
	}
}
