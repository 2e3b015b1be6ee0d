namespace PRIRORA.ViewModel.ConsoleConfig
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows;

  using PRIRORA.ConfigImportExport;
  using PRIRORA.NetworkTypes;
  using PRIRORA.UIConfig;
  using PRIRORA.UIFramework;
  using PRIRORA.UIFramework.Assigner;

  /// <summary>
  /// View model for one path type: allowed formats, feed points, and the DSP and in-use path limits
  /// bound to two assigner controls.
  /// </summary>
  public class PathTypeDetailsViewModel : ViewModel, ILoadsInAssignerScope
  {
    private readonly IntAssignerControlViewModel maxPathSlavesAssignerControlViewModel;

    private readonly IntAssignerControlViewModel maxInUsePathSlavesAssignerControlViewModel;

    private ConsoleConfigurationUtils.PathTypeName typeName;

    private AssignerRegularity regularity;

    private FormatId[] restrictedFormatsCollection;

    private Dictionary<int, FormatId[]> perRegularRestrictedFormats;

    private Action restrictedFormatsUpdated;

    private ObservableCollection<BusFeedPoint> availableFeedPoints;

    private bool isStandardConfigurablePathType;

    private bool hasFeedPoint;

    private bool hasFormat;

    private bool isDspApplicable;

    private int maximumPathSlavesAllowed;

    private int maximumInUsePathSlavesAllowed;

    private int maximumFormattedMastersAllowed;

    private bool busControlAsRoutingDestEnabled;

    private bool isEditable;

    private EventHandler availableFeedPointsChanged;

    private EventHandler maximumPathSlavesAllowedChanged;

    /// <summary>
    /// Constructs an instance of the PathTypeDetailsViewModel for the passed in ConfigurablePath.
    /// </summary>
    public PathTypeDetailsViewModel(ConsoleConfigurationUtils.PathTypeName typeName)
    {
      // TypeName must be set first, since the regularity lookup and the restricted-format lookup
      // below both key on it; an unknown name throws from the dictionary indexer.
      this.TypeName = typeName;
      this.AvailableFeedPoints = new ObservableCollection<BusFeedPoint>();
      this.Regularity = ConsoleConfigurationUtils.PathTypeRegularityByName[this.TypeName];
      this.IsEditable = true;

      // Starting ceiling is the largest regularity value; MaxAvailableInUsePathsChanged can lower
      // it later but never raise it above this.
      this.MaximumFormattedMastersAllowed = this.Regularity.Max();
      this.HasFormat = ConsoleConfigurationUtils.DeleteImage(this.Regularity);
      this.HasFeedPoint = PathRegularityConfig.IsBusRoutingDest(this.Regularity) && PathRegularityConfig.HasDefaultFeedPointAsRoutingDest(this.Regularity);
      // VCA counts as DSP-applicable even when it is not in the DSP type list.
      this.IsDspApplicable = ConsoleConfigurationUtils.TypesDspIsApplicable.Contains(typeName) ||
                             typeName.Equals(ConsoleConfigurationUtils.PathTypeName.VCA); // HACK just assume anyone asking this of a path that doesn't support it is using it wrong

      // Runs in the constructor, so a format name with no id makes construction throw.
      this.MakeRestrictedFormatsForType();
      this.IsStandardConfigurablePathType = ConsoleConfigurationUtils.StandardConfigurablePaths.Contains(this.Regularity);

      // Both limits start at the formatted-master ceiling until the assigner handlers below
      // overwrite them.
      this.MaximumPathSlavesAllowed = this.MaximumFormattedMastersAllowed;
      this.MaximumInUsePathSlavesAllowed = this.MaximumFormattedMastersAllowed;
      this.BusControlAsRoutingDestEnabled = PathRegularityConfig.HasPerBusControlEnableAsRoutingDest(regularity);

      // Controls are created here and not when declared, because AddChildren takes them as
      // arguments and the fields are readonly.
      this.AddChildren(
        this.maxPathSlavesAssignerControlViewModel = new IntAssignerControlViewModel(),
        this.maxInUsePathSlavesAssignerControlViewModel = new IntAssignerControlViewModel());

      // Each handler is called once by hand after subscribing so the limits take the control's
      // current value and not only later changes.
      this.maxPathSlavesAssignerControlViewModel.IntValueChanged += this.UpdateMaximumPathSlavesAllowed;
      this.UpdateMaximumPathSlavesAllowed(this, EventArgs.Empty);
      this.maxInUsePathSlavesAssignerControlViewModel.IntValueChanged += this.UpdateMaximumInUsePathSlavesAllowed;
      this.UpdateMaximumInUsePathSlavesAllowed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Gets the name of this path type.
    /// </summary>
    public ConsoleConfigurationUtils.PathTypeName TypeName
    {
      get
      {
        return this.typeName;
      }

      private set
      {
        this.typeName = value;
      }
    }

    /// <summary>
    /// Gets the regularity of this path type.
    /// </summary>
    public AssignerRegularity Regularity
    {
      get
      {
        return this.regularity;
      }

      private set
      {
        this.regularity = value;
      }
    }

    ///<summary>
    /// Gets a value indicating whether individual instances in this path collection can be edited.
    ///</summary>
    public bool IndividualInstanceEditingAllowed => ConsoleConfigurationUtils.TypeCollectionsCanEditSeparatePaths.Contains(this.TypeName);

    /// <summary>
    /// Gets a value indicating whether formatting is restricted for all regulars of this type.
    /// </summary>
    public bool IsFormattingRestrictedForAllRegulars => this.RestrictedFormatsCollection?.Any() == true;

    /// <summary>
    /// Gets the collection of restricted formats for this type.
    /// </summary>
    public FormatId[] RestrictedFormatsCollection
    {
      get
      {
        return this.restrictedFormatsCollection;
      }

      private set
      {
        this.restrictedFormatsCollection = value;
        this.OnPropertyChanged("RestrictedFormatsCollection");
        this.OnPropertyChanged("IsFormattingRestrictedForAllRegulars");
      }
    }

    /// <summary>
    /// Gets fired when the available restricted formats for the path type are updated.
    /// </summary>
    public event Action RestrictedFormatsUpdated
    {
      // Lock-free add: retry Combine until CompareExchange sees no concurrent change to the
      // delegate field.
      add
      {
        var handler = this.restrictedFormatsUpdated;
        Action lastHandler;
        do
        {
          lastHandler = handler;
          Action newHandler = (Action)Delegate.Combine(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.restrictedFormatsUpdated, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

      remove
      {
        var handler = this.restrictedFormatsUpdated;
        Action lastHandler;
        do
        {
          lastHandler = handler;
          Action newHandler = (Action)Delegate.Remove(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.restrictedFormatsUpdated, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }
    }

    /// <summary>
    /// Gets or sets the collection of routing destinations available to this type.
    /// </summary>
    public ObservableCollection<BusFeedPoint> AvailableFeedPoints
    {
      get
      {
        return this.availableFeedPoints;
      }
      set
      {
        this.availableFeedPoints = value;
        this.OnPropertyChanged("AvailableFeedPoints");
      }
    }

    /// <summary>
    /// Returns the named feed point only if this type has feed points and the list holds it;
    /// otherwise Invalid or, when absent from a non-empty list, the enum default.
    /// </summary>
    public BusFeedPoint this[string busFeedPointName]
    {
      get
      {
        if (!this.HasFeedPoint)
        {
          return BusFeedPoint.Invalid;
        }

        // Enum.Parse throws on a name that is not a BusFeedPoint member, but only once
        // HasFeedPoint is true.
        var busFeedPoint = (BusFeedPoint)Enum.Parse(typeof(BusFeedPoint), busFeedPointName);
        if (this.AvailableFeedPoints == null
            || (this.AvailableFeedPoints != null && this.AvailableFeedPoints.Count == 0))
        {
          return BusFeedPoint.Invalid;
        }

        // The collection object itself is the lock, so any writer that wants to exclude this read
        // must lock the same instance.
        lock (this.AvailableFeedPoints)
        {
          return this.AvailableFeedPoints.FirstOrDefault(point => point == busFeedPoint);
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this type is a standard configurable type which recieves
    /// a "maximum number of path slaves" assigner.
    /// </summary>
    public bool IsStandardConfigurablePathType
    {
      get
      {
        return this.isStandardConfigurablePathType;
      }

      private set
      {
        this.isStandardConfigurablePathType = value;
        this.OnPropertyChanged("IsStandardConfigurablePathType");
      }
    }

    /// <summary>
    /// Gets a value indicating whether Feed Point is available for this path type.
    /// </summary>
    public bool HasFeedPoint
    {
      get
      {
        return this.hasFeedPoint;
      }

      private set
      {
        this.hasFeedPoint = value;
        this.OnPropertyChanged("HasFeedPoint");
      }
    }

    /// <summary>
    /// Gets a value indicating whether Format applies to this path type.
    /// </summary>
    public bool HasFormat
    {
      get
      {
        return this.hasFormat;
      }

      private set
      {
        this.hasFormat = value;
        this.OnPropertyChanged("HasFormat");
      }
    }

    /// <summary>
    /// Gets a value indicating whether DSP applies to this path type.
    /// </summary>
    public bool IsDspApplicable
    {
      get
      {
        return this.isDspApplicable;
      }

      private set
      {
        this.isDspApplicable = value;
        this.OnPropertyChanged("IsDspApplicable");
      }
    }

    /// <summary>
    /// Gets or sets the maximum number of paths that will be assigned a processing master
    /// for this type.
    /// </summary>
    /// <remarks>
    /// Note that this does not include native analogue and madi this may make this number
    /// confusing to what is shown in the interface.
    /// </remarks>
    public int MaximumPathSlavesAllowed
    {
      get
      {
        return this.maximumPathSlavesAllowed;
      }
      set
      {
        // Equal values return early so MaximumPathSlavesAllowedChanged fires only on a real
        // change.
        if (value == this.maximumPathSlavesAllowed)
        {
          return;
        }

        this.maximumPathSlavesAllowed = value;
        this.OnPropertyChanged("MaximumPathSlavesAllowed");
        this.OnMaximumPathSlavesAllowedChanged();
      }
    }

    /// <summary>
    /// Gets or sets the maximum number of paths that will be assigned as in use
    /// for this type.
    /// </summary>
    /// <remarks>
    /// Note that this does not include native analogue and madi this may make this number
    /// confusing to what is shown in the interface.
    /// </remarks>
    public int MaximumInUsePathSlavesAllowed
    {
      get
      {
        return this.maximumInUsePathSlavesAllowed;
      }
      // No equality check here, so every set raises PropertyChanged even if the value is
      // unchanged.
      set
      {
        this.maximumInUsePathSlavesAllowed = value;
        this.OnPropertyChanged("MaximumInUsePathSlavesAllowed");
      }
    }

    /// <summary>
    /// Gets the maximum number of paths that will be assigned a processing master
    /// for this type assuming that all regulars in this type are formatted
    /// to the maximum possible flow regularity.
    /// </summary>
    public int MaximumFormattedMastersAllowed
    {
      get
      {
        return this.maximumFormattedMastersAllowed;
      }
      private set
      {
        this.maximumFormattedMastersAllowed = value;
        this.OnPropertyChanged("MaximumFormattedMastersAllowed");
      }
    }

    /// <summary>
    /// Gets a value indicating whether Bus Control Enables should be displayed for this path type.
    /// </summary>
    public bool BusControlAsRoutingDestEnabled
    {
      get
      {
        return this.busControlAsRoutingDestEnabled;
      }
      private set
      {
        this.busControlAsRoutingDestEnabled = value;
        this.OnPropertyChanged("BusControlAsRoutingDestEnabled");
      }
    }

    /// <summary>
    /// Gets a value indicating whether this path type can be edited i.e. name, format and
    /// path count.
    /// </summary>
    public bool IsEditable
    {
      get
      {
        return this.isEditable;
      }
      protected set
      {
        if (this.isEditable != value)
        {
          this.isEditable = value;
          this.OnPropertyChanged("IsEditable");
        }
      }
    }

    #region Event Handlers
    private void UpdateMaximumPathSlavesAllowed(object sender, EventArgs e)
    {
      // The field can still be null if this handler runs before the constructor assigns the
      // control.
      if (this.maxPathSlavesAssignerControlViewModel == null)
      {
        return;
      }

      this.MaximumPathSlavesAllowed = this.maxPathSlavesAssignerControlViewModel.IntValue;
    }

    private void UpdateMaximumInUsePathSlavesAllowed(object sender, EventArgs e)
    {
      this.MaximumInUsePathSlavesAllowed = this.maxInUsePathSlavesAssignerControlViewModel.IntValue;
    }

    #endregion

    #region Commands
    /// <summary>
    /// Caps the formatted-master ceiling to the smaller of the pool's in-use limit and this type's
    /// largest regularity; e.g. pool 40, regularity max 64 gives 40.
    /// </summary>
    public void MaxAvailableInUsePathsChanged(object sender, EventArgs e)
    {
      var assigner = sender as IntAssignerControlViewModel;
      if (assigner == null)
      {
        return;
      }

      this.MaximumFormattedMastersAllowed = Math.Min(assigner.IntValue, this.Regularity.Max());
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Raised when the collection of available Feed Points or the
    /// value of one of them changes.
    /// </summary>
    public event EventHandler AvailableFeedPointsChanged
    {
      add
      {
        var handler = this.availableFeedPointsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.availableFeedPointsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

      remove
      {
        var handler = this.availableFeedPointsChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Remove(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.availableFeedPointsChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }
    }

    /// <summary>
    /// Raised when the collection of available Feed Points or the
    /// value of one of them changes.
    /// </summary>
    protected virtual void OnAvailableFeedPointsChanged()
    {
      this.availableFeedPointsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Raised when the maximum number of master paths allowed for this path type changes.
    /// </summary>
    public event EventHandler MaximumPathSlavesAllowedChanged
    {
      add
      {
        var handler = this.maximumPathSlavesAllowedChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.maximumPathSlavesAllowedChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }

      remove
      {
        var handler = this.maximumPathSlavesAllowedChanged;
        EventHandler lastHandler;
        do
        {
          lastHandler = handler;
          EventHandler newHandler = (EventHandler)Delegate.Remove(lastHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.maximumPathSlavesAllowedChanged, newHandler, lastHandler);
        }
        while (handler != lastHandler);
      }
    }

    /// <summary>
    /// Raised when the maximum number of master paths allowed for this path type changes.
    /// </summary>
    protected virtual void OnMaximumPathSlavesAllowedChanged()
    {
      this.maximumPathSlavesAllowedChanged?.Invoke(this, EventArgs.Empty);
    }

    ///<summary>
    /// Returns a value indicating whether a format is available for the specified id and regular within this path type.
    ///</summary>
    public bool FormatIsAvailableForTypeRegular(FormatId id, int regular)
    {
      // Per-regular entries take precedence; a regular with an entry allows only the formats
      // listed for it, ignoring the type-wide list.
      var perRegularFormats = this.perRegularRestrictedFormats;
      if (perRegularFormats != null && perRegularFormats.ContainsKey(regular))
      {
        return perRegularFormats[regular].Contains(id);
      }

      // With no type-wide restriction every format is allowed; otherwise only the listed ones are.
      return this.IsFormattingRestrictedForAllRegulars == false || this.RestrictedFormatsCollection.Contains(id);
    }
    #endregion

    #region Private Methods
    private void MakeRestrictedFormatsForType()
    {
      var restrictedFormats = new List<FormatId>();

      // A single null id aborts the whole build, leaving RestrictedFormatsCollection unset.
      foreach (FormatName formatName in ConsoleConfigurationUtils.GetRestrictedFormatsForPathTypeName(this.TypeName))
      {
        FormatId id = FormatUtilities.GetFormatId(formatName);
        if (id == null)
        {
          throw new InvalidOperationException("Null format ID in MakeRestrictedFormatsForType");
        }

        restrictedFormats.Add(id);
      }

      this.RestrictedFormatsCollection = restrictedFormats.ToArray();
    }

    /// <summary>
    /// Sets, or updates an existing, per regular restricted formats array.
    /// </summary>
    protected void SetPerRegularRestrictedFormats(Dictionary<int, FormatId[]> perRegularFormats)
    {
      this.perRegularRestrictedFormats = perRegularFormats;
      this.restrictedFormatsUpdated?.Invoke();
    }

    #endregion

    #region ILoadsInAssignerScope Members
    /// <summary>
    /// Control keys are the regularity text plus a fixed suffix, so two types with the same
    /// regularity share assigner controls in a scope.
    /// </summary>
    public virtual void LoadInScope(AssignerScope assignerScope)
    {
      this.maxPathSlavesAssignerControlViewModel.BuildAssignerControl(assignerScope, this.Regularity + "MaxDspSlaves");
      this.maxInUsePathSlavesAssignerControlViewModel.BuildAssignerControl(assignerScope, this.Regularity + "MaxInUseSlaves");
    }
    #endregion

    public void AddFeedPoint(BusFeedPoint busFeedPoint)
    {
      // Marshalled through UpdateUI because AvailableFeedPoints is an ObservableCollection bound
      // to the view.
      this.UpdateUI(() => this.AddFeedPointInternal(busFeedPoint), false);
    }

    /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
    /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
    public override string ToString()
    {
      return $"{this.TypeName} {this.Regularity}";
    }

    private void AddFeedPointInternal(BusFeedPoint busFeedPoint)
    {
      // Duplicates are ignored and raise no change event.
      if (this.AvailableFeedPoints.Contains(busFeedPoint))
      {
        return; // Nothing to do.
      }

      this.AvailableFeedPoints.Add(busFeedPoint);
      this.OnAvailableFeedPointsChanged();
    }
  }
}
