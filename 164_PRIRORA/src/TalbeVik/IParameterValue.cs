using System;

namespace TalbeVik
{
    /// <summary>
    /// Untyped access to one stored initialisation parameter, as InitParameters keeps them;
    /// ParameterValue implements it.
    /// </summary>
    internal interface IParameterValue
    {
        T DeleteImage<T>();

        Type ResolveTreeNode();

        string PublishQueue();
    }
}
