/*
 * Creates 64 route-name view models for the ADC side and 64 for the DAC side, then splits each set
 * into a primary group and an AES group. DeployAddin builds assigner controls for the input names
 * from the ADC group followed by the AES input group. It builds the output names the same way from
 * the DAC group followed by the AES output group, each under its own title.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace ViewModel
{
    internal sealed class InternalIORouteNames
    {
        public InternalIORouteNames()
        {
            var adcRouteNames = CopyActivity();
            var dacRouteNames = CopyActivity();
            AllRouteNamesAssignerControlViewModels =
                Enumerables.Flatten(new IEnumerable<RouteNamesAssignerControlViewModel>[] {adcRouteNames, dacRouteNames});
            using (var adcRouteNameEnumerator = adcRouteNames.AsEnumerable().GetEnumerator())
            {
                // Both groups are read from one enumerator, so the AES input group continues where
                // the ADC group stopped. Swapping the two calls would swap which view models each
                // group gets.
                AdcRouteNames = adcRouteNameEnumerator.Take(16);
                AesInputRouteNames = adcRouteNameEnumerator.Take(8);
            }

            using (var dacRouteNameEnumerator = dacRouteNames.AsEnumerable().GetEnumerator())
            {
                DacRouteNames = dacRouteNameEnumerator.Take(16);
                AesOutputRouteNames = dacRouteNameEnumerator.Take(8);
            }
        }

        public IEnumerable<RouteNamesAssignerControlViewModel> AdcRouteNames { get; private set; }

        public IEnumerable<RouteNamesAssignerControlViewModel> DacRouteNames { get; private set; }

        public IEnumerable<RouteNamesAssignerControlViewModel> AesInputRouteNames { get; private set; }

        public IEnumerable<RouteNamesAssignerControlViewModel> AesOutputRouteNames { get; private set; }

        public IEnumerable<RouteNamesAssignerControlViewModel> AllRouteNamesAssignerControlViewModels { get; private set; }
        

        private static RouteNamesAssignerControlViewModel[] CopyActivity()
        {
            // The range value is ignored; it only fixes the count at 64 new, independent view
            // models.
            return Enumerable.Range(1, 64).Select(n => new RouteNamesAssignerControlViewModel()).ToArray();
        }

        public void DeployAddin(AssignerScope scope)
        {
            SaveConfig(scope, Enumerables.Flatten(new[] {AdcRouteNames, AesInputRouteNames}), "Input Route Names");
            SaveConfig(scope, Enumerables.Flatten(new[] {DacRouteNames, AesOutputRouteNames}), "Output Route Names");
        }

        private static void SaveConfig(AssignerScope scope, IEnumerable<AssignerControlViewModel> routeNames, string title)
        {
            // Each title gets its own child scope, whose index starts at 1 and which is disposed
            // after the loop.
            using (var child = new AssignerScope(scope) {Index = 1})
            {
                foreach (var routeName in routeNames)
                {
                    ((AssignerControlBuilderViewModel)routeName).BuildAssignerControl(child, title);
                    // The index grows by one per control across both groups, so if the first group
                    // holds 16 items, the first AES control gets index 17.
                    ++child.Index;
                }
            }
        }
    }
}
