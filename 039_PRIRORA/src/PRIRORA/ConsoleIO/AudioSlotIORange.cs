#region

using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.DspIO;


#endregion

namespace PRIRORA.ConsoleIO
{
  /// <summary>
  /// RoutableSlotIORange sources and dests are IDspSource and IDspDests.
  /// </summary>
  public sealed class AudioSlotIORange : RoutableSlotIORange<IDspSource, IDspDest>
  {
    /// <summary>
    /// The source dest pairs.
    /// </summary>
    private IEnumerable<SourceDestPair> pairs;

    /// <summary>
    /// Initializes a new instance of the <see cref = "AudioSlotIORange" /> class.
    /// </summary>
    /// <param name = "subHostId">The sub host id.</param>
    /// <param name = "slotIndex">Index of the slot.</param>
    public AudioSlotIORange(SubHostID subHostId, int slotIndex)
      : base(subHostId, slotIndex)
    { }

    /// <summary>
    /// Gets or sets the source dest pairs.
    /// </summary>
    /// <value>
    /// The pairs.
    /// </value>
    public IEnumerable<SourceDestPair> Pairs
    {
      get { return pairs; }
      set
      {
        // Null clears the pairs without validation.
        if (value == null)
        {
          pairs = null;
          return;
        }

        // Materialised once so the validation and the stored value see the same items even if the
        // source sequence is lazy.
        var updatedPairs = value.ToArray();
        // Any pair whose source or dest is not in this range rejects the whole assignment and
        // leaves the previous pairs in place.
        if (updatedPairs.Any(IsUnknownPair))
          throw new ArgumentException("Range contains an unknown source or dest");

        pairs = updatedPairs;
      }
    }

    /// <summary>
    /// Reports whether the pair is invalid.
    /// </summary>
    /// <param name = "pair">The pair to check.</param>
    /// <returns></returns>
    private bool IsUnknownPair(SourceDestPair pair)
    {
      return
        !Sources.Contains(pair.Source) || !Dests.Contains(pair.Dest);
    }
  }
}
