namespace DanteFacade.ConMon
{
    /// <summary>
    /// Has no members; creating one does nothing.
    /// </summary>
    public class ClockingStatusControlMessageFactory
    {
        public ClockingStatusControlMessageFactory()
        { }
    }
}
