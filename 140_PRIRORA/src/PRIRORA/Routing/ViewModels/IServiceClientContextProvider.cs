namespace PRIRORA.Routing.ViewModels
{
	public interface IServiceClientContextProvider
	{
		ServiceClientContext GetServiceClientContext( string callingContext );
    }
}
