namespace PRIRORA.IONet.Labelling
{
    /// <summary>One label of a labelling system: its id there and its text.</summary>
    public sealed class Label
    {
        public Label(ushort id, string name)
        {
            Id = id;
            Name = name;
        }

        public ushort Id { get; }

        public string Name { get; }

        public override string ToString() => $"{Id}: {Name}";
    }
}
