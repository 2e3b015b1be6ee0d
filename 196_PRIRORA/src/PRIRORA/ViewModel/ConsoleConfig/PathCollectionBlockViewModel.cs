namespace PRIRORA.ViewModel.ConsoleConfig
{
  using System;
  using System.Collections.Generic;

  using PRIRORA.NetworkTypes;
  using PRIRORA.UIFramework;

  using EventArgs = System.EventArgs;

  /// <summary>
  /// Groups the path collections of a named block of path types and shares one formats paging
  /// object among them.
  /// </summary>
  public class PathCollectionBlockViewModel : ViewModel
  {
    private readonly ConsoleConfigurationUtils.PathTypeName[] pathTypeNames;

    private readonly FormatsPagingViewModel formats;

    private ConsoleConfigurationUtils.PathCollectionsBlockName name;

    private RangeEnabledObservableCollection<PathCollectionViewModel> pathTypesCollection;

    public PathCollectionBlockViewModel(FormatsPagingViewModel formats, ConsoleConfigurationUtils.PathCollectionsBlockName name, ConsoleConfigurationUtils.PathTypeName[] pathTypenames)
    {
      this.Name = name;
      this.pathTypeNames = pathTypenames;
      this.formats = formats;
      this.PathTypesCollection = new RangeEnabledObservableCollection<PathCollectionViewModel>();
    }

    ///<summary>
    /// Gets the path type names for this block.
    ///</summary>
    public ConsoleConfigurationUtils.PathTypeName[] PathTypeNames => this.pathTypeNames;

    ///<summary>
    /// Gets a reference to the formats paging object.
    ///</summary>
    public FormatsPagingViewModel FormatsPaging => this.formats;

    ///<summary>
    /// Gets the name of this block.
    ///</summary>
    public ConsoleConfigurationUtils.PathCollectionsBlockName Name
    {
      get
      {
        return this.name;
      }
      private set
      {
        this.name = value;
      }
    }

    /// <summary>
    /// Gets the collection of TypeCollections included in this block.
    /// </summary>
    public RangeEnabledObservableCollection<PathCollectionViewModel> PathTypesCollection
    {
      get
      {
        return this.pathTypesCollection;
      }
      private set
      {
        this.pathTypesCollection = value;
      }
    }

    /// <summary>
    /// Adds the passed in path collections to the PathTypesCollection for this block.
    /// </summary>
    public void AddPathCollections(IEnumerable<PathCollectionViewModel> collections)
    {
      // Replaces the whole contents in one go rather than appending to what is already there.
      this.PathTypesCollection.ClearAndAddRange(collections);
    }

    /// <summary>
    /// Refreshes the PathList for all path type collections.
    /// This should be done after importing paths.
    /// </summary>
    public void RefreshCollectionsPathLists()
    {
      // Each collection rebuilds its own paths list, so call this after imports have changed the
      // underlying paths.
      foreach (PathCollectionViewModel pathCollectionViewModel in this.PathTypesCollection)
      {
        pathCollectionViewModel.ResetPathsList();
      }
    }
  }
}
