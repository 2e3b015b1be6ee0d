using System;
using System.Collections.Generic;

namespace ConsoleIO
{
  /// <summary>
  /// Container for two objects.
  /// </summary>
  /// <typeparam name="T0">The type of the component.</typeparam>
  /// <typeparam name="T1">The type of the formatLabel.</typeparam>
  internal sealed class BookmarkProvider<T0, T1>
  {
    /// <summary>
    /// The component.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 componentValue;

    /// <summary>
    /// The formatLabel.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 formatLabelValue;

    /// <summary>
    /// Creates a container with two objects.
    /// </summary>
    /// <param name="componentValue">The component.</param>
    /// <param name="formatLabelValue">The formatLabel.</param>
    [System.Diagnostics.DebuggerHidden]
    public BookmarkProvider(T0 componentValue, T1 formatLabelValue)
    {
      this.componentValue = componentValue;
      this.formatLabelValue = formatLabelValue;
    }

    /// <summary>
    /// Gets the component.
    /// </summary>
    public T0 component
    {
      get { return componentValue; }
    }

    /// <summary>
    /// Gets the formatLabel.
    /// </summary>
    public T1 formatLabel
    {
      get { return formatLabelValue; }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value)
    {
      // Equality is by value of both members through the default comparers; a different type or
      // null gives false.
      BookmarkProvider<T0, T1> other = value as BookmarkProvider<T0, T1>;
      return other != null
        && EqualityComparer<T0>.Default.Equals(componentValue, other.componentValue)
        && EqualityComparer<T1>.Default.Equals(formatLabelValue, other.formatLabelValue);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
      // Same scheme as Equals: fixed seed and multiplier, wrapping arithmetic, so equal containers
      // always produce equal hashes.
      return ((unchecked(-1311562358 * -1521134295) +
        EqualityComparer<T0>.Default.GetHashCode(componentValue)) * -1521134295)
        + EqualityComparer<T1>.Default.GetHashCode(formatLabelValue);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
      // A null member is written as nothing between the separators instead of throwing.
      return string.Format(
        null,
        "{{ component = {0}, formatLabel = {1} }}",
        new object[] {
          this.componentValue == null ? null : this.componentValue.ToString(),
          this.formatLabelValue == null ? null : this.formatLabelValue.ToString()
        });
    }
  }

}
