namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Gives the service clients of one owner (its name, usually the owner's type) their
    /// <see cref="ServiceClientContext"/>.
    /// </summary>
    public class ServiceClientContextProvider : IServiceClientContextProvider
    {
        private readonly string owner;

        public ServiceClientContextProvider(string owner)
        {
            this.owner = owner;
        }

        public ServiceClientContext GetServiceClientContext(string callingContext)
        {
            return new ServiceClientContext(owner, callingContext);
        }
    }
}
