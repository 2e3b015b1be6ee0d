namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's overload priority (C# 13; .NET 9 declares it, .NET Framework does not): among the applicable
    /// constructors of a type, those of a lower priority are dropped. GpioViewModel's constructor that the A16.D16
    /// calls by its named argument gives way to the first one wherever a call fits both.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; }
    }
}
