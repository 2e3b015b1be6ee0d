namespace PRIRORA.UtilsLib.Platform.Composition
{
    /// <summary>Interface that allows a Composition service to trace its constructions.</summary>
    public interface IServerBootstrapComponent
    {
        /// <summary>Trace the construction of this object</summary>
        void TraceConstruction();
    }
}
