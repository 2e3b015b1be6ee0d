/*
 * Selects which of the two trees a request or payload refers to.
 */
namespace PRIRORA.AssignerGroups
{
    public enum RootNodeType
    {
        Function,
        Control
    }
}
