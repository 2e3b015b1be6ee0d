/*
 * Two-valued internal enum telling whether something is possible.
 */
namespace PRIRORA.ProjectLib
{
    internal enum ActivatorFactoryPaneEditor
    {
        /// <summary>
        /// Being zero, NotPossible is the default value of uninitialized fields.
        /// </summary>
        NotPossible,
        Possible
    }
}
