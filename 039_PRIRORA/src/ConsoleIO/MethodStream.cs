using System;
using System.Collections.Generic;

namespace ConsoleIO
{
  /// <summary>
  /// Container for two objects.
  /// </summary>
  /// <typeparam name="T0">The type of the DestString.</typeparam>
  /// <typeparam name="T1">The type of the ParameterControlProvider.</typeparam>
  internal sealed class MethodStream<T0, T1>
  {
    /// <summary>
    /// The DestString.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 destString;

    /// <summary>
    /// The ParameterControlProvider.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 parameterControlProvider;

    /// <summary>
    /// Creates a container with two objects.
    /// </summary>
    /// <param name="destString">The DestString.</param>
    /// <param name="parameterControlProvider">The ParameterControlProvider.</param>
    [System.Diagnostics.DebuggerHidden]
    public MethodStream(T0 destString, T1 parameterControlProvider)
    {
      this.destString = destString;
      this.parameterControlProvider = parameterControlProvider;
    }

    /// <summary>
    /// Gets the DestString.
    /// </summary>
    public T0 DestString
    {
      get { return destString; }
    }

    /// <summary>
    /// Gets the ParameterControlProvider.
    /// </summary>
    public T1 ParameterControlProvider
    {
      get { return parameterControlProvider; }
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object value)
    {
      // Only another MethodStream with the same type arguments can compare equal; anything else,
      // including null, gives false.
      MethodStream<T0, T1> other = value as MethodStream<T0, T1>;
      return other != null
        && EqualityComparer<T0>.Default.Equals(destString, other.destString)
        && EqualityComparer<T1>.Default.Equals(parameterControlProvider, other.parameterControlProvider);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
      // Combines both members' hashes with a fixed seed and multiplier, wrapping on overflow, so
      // equal containers (per Equals) always hash alike.
      return ((unchecked(-746894062 * -1521134295) +
        EqualityComparer<T0>.Default.GetHashCode(destString)) * -1521134295)
        + EqualityComparer<T1>.Default.GetHashCode(parameterControlProvider);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
      // A null member is formatted as an empty slot rather than throwing.
      return string.Format(
        null,
        "{{ DestString = {0}, ParameterControlProvider = {1} }}",
        new object[] {
          this.destString == null ? null : this.destString.ToString(),
          this.parameterControlProvider == null ? null : this.parameterControlProvider.ToString()
        });
    }
  }

}
