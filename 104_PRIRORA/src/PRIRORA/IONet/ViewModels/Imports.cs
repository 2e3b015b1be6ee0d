namespace PRIRORA.IONet.ViewModels
{
    /// <summary>
    /// The process's one store of IONet's client components: ServicesInit stores the connected
    /// services and caches in it once, and the IONet view models reach them through it.
    /// </summary>
    public class Imports : PRIRORA.RemotingFramework.Imports
    {
        public static readonly Imports Instance = new Imports();
    }
}
