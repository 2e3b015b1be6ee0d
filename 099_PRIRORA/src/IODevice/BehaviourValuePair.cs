// ReSharper disable CheckNamespace
namespace IODevice
{
    /// <summary>
    /// An enum entry's value paired with the behaviours read from its attributes.
    /// </summary>
    internal sealed class BehaviourValuePair<TBehaviour, TValue>
    {
        public readonly TBehaviour behaviour;
        public readonly TValue value;

        public BehaviourValuePair(TBehaviour behaviour, TValue value)
        {
            this.behaviour = behaviour;
            this.value = value;
        }
    }
}
