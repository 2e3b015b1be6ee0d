using msclr.interop;

namespace DanteFacade.Routing
{
    /// \brief Request to ping a device.
    ///
    /// Objects can be constructed and used with Device::PingAsync() method().
    public class PingRequest : RequestWithCallback<PingRequest>
    {
    }
}
