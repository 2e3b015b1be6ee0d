/*
 * Implemented by view models that bind their controls once they are given an AssignerScope.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public interface ILoadsInAssignerScope
    {
        void LoadInScope(AssignerScope assignerScope);
    }
}
