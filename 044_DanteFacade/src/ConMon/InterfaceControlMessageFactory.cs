namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates interface_control messages.
    /// </summary>
    public class InterfaceControlMessageFactory
    {
    }
}
