using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.ConsoleIO.Control
{
    /// <summary>
    /// Maps the controllers that a provider offers to the network parameters of one controllable
    /// domain: a controller takes the domain's parameter whose name is its function's name.
    /// </summary>
    public sealed class DomainParametersMapper : IDisposable
    {
        private Domain domain;

        public DomainParametersMapper(Domain domain)
        {
            this.domain = domain;
        }

        /// <summary>
        /// Maps the controllers of slave <paramref name="index"/> of <paramref name="provider"/> to
        /// the domain's parameters; false if the provider has no such slave or a controller refuses
        /// the parameter of its name.
        /// </summary>
        public bool MapParameters(IProvidesParameterControl provider, int index, AuthenticatedAddress authenticatedAddress)
        {
            var controllersAndMonitors = provider.GetControllersAndMonitors(index);
            if (controllersAndMonitors == null)
                return false;

            var mapped = true;
            foreach (var controller in controllersAndMonitors.OfType<ParameterController>())
            {
                var parameter = GetParameterFor(controller);
                if (parameter != null && !controller.Map(parameter))
                    mapped = false;
            }
            return mapped;
        }

        /// <summary>Unmaps the controllers of slave <paramref name="index"/> of <paramref name="provider"/> that hold the domain's parameters.</summary>
        public void UnmapParameters(IProvidesParameterControl provider, int index, AuthenticatedAddress authenticatedAddress)
        {
            var controllersAndMonitors = provider.GetControllersAndMonitors(index);
            if (controllersAndMonitors == null)
                return;

            var parameters = DomainParameters;
            foreach (var controller in controllersAndMonitors.OfType<ParameterController>())
            {
                if (parameters.Contains(controller.Parameter))
                    controller.Unmap();
            }
        }

        /// <summary>
        /// Maps again those of <paramref name="parameterMappers"/> that hold the domain's parameters,
        /// so that they show their values anew; false if one refuses.
        /// </summary>
        public bool RefreshParameterMappings(IMapsToParameter[] parameterMappers, AuthenticatedAddress authenticatedAddress)
        {
            var parameters = DomainParameters;
            var refreshed = true;
            foreach (var controller in parameterMappers.OfType<ParameterController>())
            {
                var parameter = controller.Parameter;
                if (parameter != null && parameters.Contains(parameter) && !controller.Map(parameter))
                    refreshed = false;
            }
            return refreshed;
        }

        private Parameter[] DomainParameters => domain?.Parameters.ToArray() ?? new Parameter[0];

        private Parameter GetParameterFor(IMapsToParameter controller)
        {
            var name = controller.MappingKey?.Name;
            return name == null ? null : DomainParameters.FirstOrDefault(parameter => parameter.Name == name);
        }

        public void Dispose()
        {
            domain = null;
        }
    }
}
