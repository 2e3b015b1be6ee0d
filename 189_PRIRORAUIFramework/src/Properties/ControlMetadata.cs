namespace PRIRORA.UIFramework.Properties
{
    /// <summary>What a view model tells a control's view about the control beyond its value (190's LED controls).</summary>
    public sealed class ControlMetadata
    {
        public VisualControlType ControlType { get; set; }
    }
}
