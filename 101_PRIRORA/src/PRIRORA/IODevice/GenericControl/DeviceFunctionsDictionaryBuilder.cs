using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IODevice.GenericControl
{
  /// <summary>
  /// Builds dictionaries of <see cref="AssignerFunction"/>
  /// implementations.
  /// </summary>
  public class DeviceFunctionsDictionaryBuilder<TAssignerFunction>
    where TAssignerFunction : AssignerFunction
  {
    private readonly AssignerRegularity _regularity;
    private readonly string _name;

    /// <summary>
    /// Constructor for
    /// <see cref="DeviceFunctionsDictionaryBuilder&lt;TAssignerFunction&gt;"/>.
    /// </summary>
    /// <param name="name">Assigner function name.</param>
    /// <param name="regularity">Assigner function regularity.</param>
    public DeviceFunctionsDictionaryBuilder(string name, AssignerRegularity regularity)
    {
      _name = name;
      _regularity = regularity;
    }

    /// <summary>
    /// Assigner function regularity.
    /// </summary>
    public AssignerRegularity Regularity
    {
      get { return _regularity; }
    }

    /// <summary>
    /// Assigner function name.
    /// </summary>
    public string Name
    {
      get { return _name; }
    }

    /// <summary>
    /// The index part of the ID is always 0; only the regular varies across the built functions.
    /// </summary>
    private FunctionId GetID(int regular)
    {
      return new FunctionId(Name, Regularity, regular, 0);
    }

    /// <summary>
    /// Build an index for the passed function builder.
    /// </summary>
    /// <param name="func">Function builder taking function IDs.</param>
    /// <returns>Efficiently queryable mapping from index -> function.</returns>
    public Dictionary<int, TAssignerFunction> BuildFunctions(Func<FunctionId, TAssignerFunction> func)
    {
      // ToDictionary throws if two built functions report the same Regular, so the builder must
      // return a function whose Regular matches the ID it was given.
      return AssignerRegularityHelper
        .AllRegulars(Regularity)
        .Select(GetID)
        .Select(func)
        .ToDictionary(f => f.Regular, f => f);
    }
  }
}
