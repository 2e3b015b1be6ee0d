/*
 * Builds, once at construction, an ordering of every defined parameter ID in which each ID follows
 * the IDs named by its dependency attributes, and exposes it by enumeration. Sort hands each
 * unplaced ID to AddWithDependencies, which recurses depth-first and appends an ID only after its
 * dependencies, throwing when an ID repeats on the current path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;

namespace WelveZo
{
  /// <remarks>
  ///   Orders parameter IDs so that each ID follows the IDs it depends on
  /// </remarks>
  internal class AssistantStreamPaneEditor : IEnumerable<ParameterId>
  {
    private readonly List<ParameterId> orderedIds = new List<ParameterId>(parameterIdCount);

    public AssistantStreamPaneEditor() => Sort(new List<ParameterId>());

    private static readonly int parameterIdCount = Enum.GetValues(typeof(ParameterId)).Length;

    private static readonly Dictionary<ParameterId, ParameterId[]> dependencies = AttributeHelpers
      .GetMultiFromEnumEntries<ParameterId, DependencyAttribute>()
      .ToDictionary(entry => entry.Key,
        entry => entry.Value?.Select(attribute => attribute.ParameterId).ToArray());

    public static IEnumerable<ParameterId> DeployDeployment(ParameterId id)
    {
      IEnumerable<ParameterId> idDependencies = dependencies[id];
      return idDependencies != null ? idDependencies : Enumerable.Empty<ParameterId>();
    }

    private void Sort(ICollection<ParameterId> visiting)
    {
      PriroraAssert.Assert(visiting != null);

      // IDs for which IsDereferencedByChannel is false come first, since false orders before true;
      // a dependency can still pull a later-group ID earlier.
      foreach (ParameterId i in ParameterIdHelpers.Defined
        .GroupBy(id => id.IsDereferencedByChannel())
        .OrderBy(group => group.Key)
        .SelectMany(group => group.AsEnumerable()))
      {
        if (IsNotYetAdded(i))
        {
          this.AddWithDependencies(i, visiting);
        }
      }
    }

    /// <param name="visiting">Used to detect circular dependencies.</param>
    private void AddWithDependencies(ParameterId id, ICollection<ParameterId> visiting)
    {
      IEnumerable<ParameterId> idDependencies = DeployDeployment(id);
      if (idDependencies != null)
      {
        // visiting holds the current recursion path: with A depending on B and B on A, A then B
        // are pushed, and reaching A again throws.
        if (visiting.Contains(id))
        {
          throw new ApplicationException("Detected circular dependency in parameter IDs");
        }

        visiting.Add(id);
        foreach (ParameterId j in idDependencies.Where(IsNotYetAdded))
        {
          this.AddWithDependencies(j, visiting);
        }
        // Popping on return keeps an ID reached by two separate branches from counting as a cycle.
        visiting.Remove(id);
      }

      orderedIds.Add(id);
    }
    public IEnumerator<ParameterId> GetEnumerator() => orderedIds.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private bool IsNotYetAdded(ParameterId id) => !orderedIds.Contains(id);
  }
}
