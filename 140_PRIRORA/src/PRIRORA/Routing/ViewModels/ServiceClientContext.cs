namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// Says who opens a service client and for what: the owner (the view model or screen that
    /// holds the client) and the calling context inside it. ServiceClient names its action queue
    /// after <see cref="ToString"/>.
    /// </summary>
    public sealed class ServiceClientContext
    {
        public ServiceClientContext(string owner, string callingContext)
        {
            Owner = owner;
            CallingContext = callingContext;
        }

        public string Owner { get; }

        public string CallingContext { get; }

        public override string ToString()
        {
            return Owner + ":" + CallingContext;
        }
    }
}
