/*
 * Builds two pools of 64 route-name controls, one for inputs and one for outputs, and carves the
 * first 16 and next 8 of each into ADC/DAC and AES subsets. ConnectNetwork then registers the ADC
 * plus AES-input controls, and the DAC plus AES-output controls, as two numbered child scopes of a
 * given assigner scope. It reads the subsets the constructor sets.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace ViewModel
{
    internal sealed class FileTokenRegistryStream
    {
        private IEnumerable<RouteNamesAssignerControlViewModel> adcRouteNames;
        private IEnumerable<RouteNamesAssignerControlViewModel> dacRouteNames;
        private IEnumerable<RouteNamesAssignerControlViewModel> aesInputRouteNames;
        private IEnumerable<RouteNamesAssignerControlViewModel> aesOutputRouteNames;
        private IEnumerable<RouteNamesAssignerControlViewModel> allRouteNames;
        public FileTokenRegistryStream()
        {
            // Two separate calls, so input and output controls are distinct objects.
            var inputRouteNames = CreateRouteNames();
            var outputRouteNames = CreateRouteNames();
            AllRouteNamesAssignerControlViewModels = Enumerables.Flatten(inputRouteNames, outputRouteNames);
            // Both Take calls read one shared enumerator over the same array, so their order
            // decides which controls land in each subset.
            using (var enumerator = inputRouteNames.AsEnumerable().GetEnumerator())
            {
                AdcRouteNames        = enumerator.Take(16);
                AesInputRouteNames = enumerator.Take(8);
            }
            using (var enumerator = outputRouteNames.AsEnumerable().GetEnumerator())
            {
                DacRouteNames         = enumerator.Take(16);
                AesOutputRouteNames = enumerator.Take(8);
            }
        }
        public IEnumerable<RouteNamesAssignerControlViewModel> AdcRouteNames
        {
            get
            {
                return adcRouteNames;
            }
            private set
            {
                adcRouteNames = value;
            }
        }
        public IEnumerable<RouteNamesAssignerControlViewModel> DacRouteNames
        {
            get
            {
                return dacRouteNames;
            }
            private set
            {
                dacRouteNames = value;
            }
        }
        public IEnumerable<RouteNamesAssignerControlViewModel> AesInputRouteNames
        {
            get
            {
                return aesInputRouteNames;
            }
            private set
            {
                aesInputRouteNames = value;
            }
        }
        public IEnumerable<RouteNamesAssignerControlViewModel> AesOutputRouteNames
        {
            get
            {
                return aesOutputRouteNames;
            }
            private set
            {
                aesOutputRouteNames = value;
            }
        }
        public IEnumerable<RouteNamesAssignerControlViewModel> AllRouteNamesAssignerControlViewModels
        {
            get
            {
                return allRouteNames;
            }
            private set
            {
                allRouteNames = value;
            }
        }
        private static RouteNamesAssignerControlViewModel[] CreateRouteNames()
        {
            // The range only fixes the count at 64, and its index is unused. ToArray keeps the
            // same instances behind every later view.
            return Enumerable.Range(1, 64).Select(index => new RouteNamesAssignerControlViewModel()).ToArray();
        }
        public void ConnectNetwork(AssignerScope parentScope)
        {
            // Each call opens its own child scope, so inputs and outputs are each numbered from 1.
            BuildAssignerControls(parentScope, Enumerables.Flatten(AdcRouteNames, AesInputRouteNames), "Input Route Names");
            BuildAssignerControls(parentScope, Enumerables.Flatten(DacRouteNames, AesOutputRouteNames), "Output Route Names");
        }
        private static void BuildAssignerControls(AssignerScope parentScope, IEnumerable<AssignerControlViewModel> models, string name)
        {
            // Index starts at 1 and rises by one per model. For inputs, the 16 ADC controls get 1
            // to 16 and the 8 AES controls get 17 to 24.
            using (var scope = new AssignerScope(parentScope) {Index = 1})
            {
                // Every model must be an AssignerControlBuilderViewModel, or the cast below throws
                // InvalidCastException.
                foreach (var model in models)
                {
                    ((AssignerControlBuilderViewModel)model).BuildAssignerControl(scope, name);
                    scope.Index++;
                }
            }
        }
    }
}
