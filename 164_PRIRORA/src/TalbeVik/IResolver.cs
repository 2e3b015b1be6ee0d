using System;

namespace TalbeVik
{
    /// <summary>
    /// Internal, so it is visible only inside this assembly.
    /// </summary>
    internal interface IResolver
    {
        T Resolve<T>();
        Type ResolveType();
        string ResolveName();
    }
}
