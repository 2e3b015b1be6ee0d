/*
 * Declares a component contract whose only member traces its construction.
 */
namespace PRIRORA.UtilsLib.Platform.Composition
{
    public interface IServerEarlyBootstrapComponent
    {
        void TraceConstruction();
    }
}
