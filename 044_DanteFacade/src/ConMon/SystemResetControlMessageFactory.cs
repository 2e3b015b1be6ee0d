namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates system_reset_control messages.
    /// </summary>
    public class SystemResetControlMessageFactory
    {
    }
}
