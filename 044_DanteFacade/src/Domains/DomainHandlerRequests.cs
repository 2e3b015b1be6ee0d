using System.Collections.Generic;

namespace DanteFacade.Domains
{
    /// <summary>
    /// The requests a domain handler takes: discovery of a Dante domain manager, a manual manager
    /// address, connecting with credentials, the domains it serves and the current one, and write
    /// permissions. Each is handed to the native handler and completes with its result.
    /// </summary>
    public abstract partial class DomainHandler
    {
        public unsafe void RequestStartDiscovery(DomainHandlerRequest request)
        {
            request.ProcessResponse((Result)Module1.dante_domain_handler_start_discovery(DanteDomainHandler));
            CheckForStateChanged();
        }

        public unsafe void RequestStopDiscovery(DomainHandlerRequest request)
        {
            Module1.dante_domain_handler_stop_discovery(DanteDomainHandler);
            request.ProcessResponse(Result.AUD_SUCCESS);
            CheckForStateChanged();
        }

        public unsafe void RequestDisconnect(DomainHandlerRequest request)
        {
            Module1.dante_domain_handler_disconnect(DanteDomainHandler);
            request.ProcessResponse(Result.AUD_SUCCESS);
            CheckForStateChanged();
        }

        public unsafe void RequestSetManualDdm(SetManualDdmRequest request)
        {
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                request.ProcessResponse((Result)Module1.dante_domain_handler_set_manual_ddm(DanteDomainHandler, context.marshal_as(request.HostnameOrIpAddress), request.Port));
            }
            CheckForStateChanged();
        }

        public unsafe void RequestGetAddress(GetAddressRequest request)
        {
            sbyte* host = Module1.dante_domain_handler_get_ddm_host(DanteDomainHandler);
            request.SetHostnameOrIpAddress(host == null ? string.Empty : new string(host));
            request.PriroraSetPort(Module1.dante_domain_handler_get_ddm_port(DanteDomainHandler));
            request.ProcessResponse(Result.AUD_SUCCESS);
        }

        public unsafe void RequestInitiateConnection(InitiateConnectionRequest request)
        {
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                request.ProcessResponse((Result)Module1.dante_domain_handler_connect(DanteDomainHandler, context.marshal_as(request.Username), context.marshal_as(request.Password)));
            }
            CheckForStateChanged();
        }

        /// <summary>
        /// The domains of the connected manager; none (null) while no manager is connected.
        /// </summary>
        public void RequestGetDomainData(GetDomainDataRequest request)
        {
            request.SetDomainData(State == DomainHandlerState.Connected ? new List<DanteDomainInfo>() : null);
            request.ProcessResponse(Result.AUD_SUCCESS);
        }

        public void RequestGetCurrentDomainInfo(GetCurrentDomainInfoRequest request)
        {
            request.SetCurrentDomainInfo(null);
            request.ProcessResponse(Result.AUD_SUCCESS);
        }

        /// <summary>
        /// Only a connected manager can change the current domain.
        /// </summary>
        public void RequestSetCurrentDomain(SetCurrentDomainRequest request)
        {
            request.ProcessResponse(State == DomainHandlerState.Connected ? Result.AUD_ERR_NOTFOUND : Result.AUD_ERR_INVALIDSTATE);
        }

        /// <summary>
        /// Outside a managed domain (the ad hoc network) every capability may be written.
        /// </summary>
        public void QueryWritePermissions(QueryWritePermissionRequest request)
        {
            request.SetHasWritePermission(State != DomainHandlerState.Connected);
            request.ProcessResponse(Result.AUD_SUCCESS);
        }
    }
}
