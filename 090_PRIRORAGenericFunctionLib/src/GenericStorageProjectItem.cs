using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
  public class GenericStorageProjectItem : IProjectItem
  {
    public const int CurrentIProjectItemMajorVersion = 3;
    public const int CurrentIProjectItemMinorVersion = 1;

    private static readonly SeverityTraceSource trace = new SeverityTraceSource( "GenericStorageProjectItem", SourceLevels.Warning );

    private bool legacyValuesFound;
    /// <summary>
    /// Starts true, so a new item counts as unsaved until a load or ClearUnsavedDataFlag.
    /// </summary>
    private bool unsavedData = true;
    private bool notSavedSinceLoad = true;
    private readonly GenericStorageProjectItemType itemType;
    /// <summary>
    /// Static: shared by every item instance, so one lookup covers functions registered with any
    /// item.
    /// </summary>
    private static readonly List<ShowfileStorageGenericStorage> allStorages = new List<ShowfileStorageGenericStorage>();
    /// <summary>
    /// Built lazily on the first load from allStorages; storages registered after that point are
    /// not in it.
    /// </summary>
    private static Dictionary<string, ShowfileStorageGenericStorage> storageBySignature;
    private static readonly Dictionary<string, ShowfileStorageGenericStorage> legacyLoadOnlyStorages = new Dictionary<string, ShowfileStorageGenericStorage>();
    /// <summary>
    /// Static buffer: normal items fill it, the LegacyLoadOnly item applies it, and the
    /// LegacyBeforeLoad item empties it; the load order of items must follow that sequence.
    /// </summary>
    private static readonly List<FuncStore> legacyValues = new List<FuncStore>();
    private readonly List<ShowfileStorageGenericStorage> clearStorages = new List<ShowfileStorageGenericStorage>();
    private readonly List<ShowfileStorageGenericStorage> saveStorages = new List<ShowfileStorageGenericStorage>();
    private readonly List<ShowfileStorageGenericStorage> ownStorages = new List<ShowfileStorageGenericStorage>();

    public GenericStorageProjectItem( GenericStorageProjectItemType type )
    {
      itemType = type;
    }

    /// <summary>
    /// Name that this project item is to be called. This name is not written to disk.
    /// </summary>
    /// <returns>String name of this load</returns>
    string IProjectItem.Name()
    {
      return itemType.ToString();
    }

    /// <summary>
    /// This is the name of the data file to save to. Without any extension, since this file will be joined with other sections of the session.
    /// <returns>String name of the file</returns>
    /// </summary>
    string IProjectItem.FileName()
    {
      return itemType.ToString();
    }

    /// <summary>
    /// The major version for the data in this project item (2 digit decimal ##)
    /// <returns>Integer format of major version</returns>
    /// </summary>
    int IProjectItem.DataMajorVersion()
    {
      return CurrentIProjectItemMajorVersion;
    }

    /// <summary>
    /// The minor version for the data in this project item (2 digit decimal ##)
    /// <returns>Integer format of minor version</returns>
    /// </summary>
    int IProjectItem.DataMinorVersion()
    {
      return CurrentIProjectItemMinorVersion;
    }

    /// <summary>
    /// Reload all the generic functions which have older than current project item versions. Mementos have 
    /// already been read in by this stage.
    /// </summary>
    void IProjectItem.Load( ProjectItemMemento itemMemento )
    {
      if ( itemType == GenericStorageProjectItemType.LegacyBeforeLoad )
      {
        // Clears values left from an earlier project so they are not applied again.
        legacyValues.Clear();
        return;
      }

      if ( itemType == GenericStorageProjectItemType.LegacyLoadOnly )
      {
        foreach ( FuncStore func in legacyValues )
        {
          if ( legacyLoadOnlyStorages.TryGetValue( func.NameKey, out ShowfileStorageGenericStorage sfsg ) )
          {
            // Legacy values are applied in one pass here, after all normal items have loaded and
            // registered their buffered entries.
            sfsg.ApplyLoadedShowfileValue( func.FuncVal, false );
          }
          else
          {
            trace.TraceEvent( TraceEventType.Error, 0, "Data found in legacy values list has no function {0}", func.NameKey );
          }
        }
        return;
      }

      if ( itemMemento == null )
      {
        trace.TraceEvent( TraceEventType.Warning, 0, "No project data for project item \"{0}\".", ( (IProjectItem)this ).Name() );
        return;
      }

      try
      {
        // Values for legacy functions are buffered, not applied here; this flag keeps the item
        // dirty until the next Save.
        legacyValuesFound = false;    // Set again if any loaded value belongs to a legacy load-only function
        notSavedSinceLoad = true;        // No Save() has been called since this load

        if ( itemMemento.Memento == null )
        {
          throw new ArgumentNullException( "itemMemento", "Memento is null." );
        }

        if ( storageBySignature == null )
        {
          // Add throws on a duplicate signature, so two storages with the same signature make the
          // first load fail.
          BuildStorageDictionary();
        }

        GenericStorageMemento memento = itemMemento.Memento as GenericStorageMemento;
        if ( memento == null )
        {
          throw new InvalidCastException( string.Format( "Memento is of type {0}, but expected {1}.", itemMemento.Memento.GetType(), typeof( GenericStorageMemento ) ) );
        }

        bool hasProblem = false;
        foreach ( FuncStore temp in memento.DetachFunction )
        {
          if ( !LoadFromMementoData( temp ) )
            hasProblem = true;
        }

        if ( hasProblem )
        {
          trace.TraceEvent( TraceEventType.Warning, 0, "Some functions for project item \"{0}\" were not found.", ( (IProjectItem)this ).Name() );
        }
      }
      finally
      {
        // Runs even on failure, so a rejected memento leaves the item marked as clean.
        unsavedData = false;     // New data from disk is saved
      }
    }

    /// <summary>
    /// Waits until all asynchronous load activity is completed. This isn't needed for this project item as it doesn't have an asynchronous impact.
    /// </summary>
    void IProjectItem.WaitForLoadCompletion()
    {
    }

    /// <summary>
    /// Builds the lookup of all registered storage functions by their signature.
    /// </summary>
    private void BuildStorageDictionary()
    {
      storageBySignature = new Dictionary<string, ShowfileStorageGenericStorage>();
      allStorages.ForEach( s => storageBySignature.Add( s.GenericFunction.GenericAssignerFunction.Id.SignatureString(), s ) );
    }

    /// <summary>
    /// Process keyword and value from memento, finding the storage file object and set its value to
    /// what it was read in as.
    /// </summary>
    private bool LoadFromMementoData( FuncStore funcStore )
    {
      if ( storageBySignature.TryGetValue( funcStore.NameKey, out ShowfileStorageGenericStorage storage ) )
      {
        // The Exists scan runs only when verbose tracing is on.
        if ( trace.Switch.ShouldTrace( TraceEventType.Verbose ) && !ownStorages.Exists( delegate ( ShowfileStorageGenericStorage param ) { return param == storage; } ) )
        {
          trace.TraceEvent( TraceEventType.Verbose, 0, "LoadFromMementoData: {0} has moved to new item from {1}", funcStore.NameKey, itemType );
        }
        if ( legacyLoadOnlyStorages.ContainsKey( funcStore.NameKey ) )
        {
          // The value is applied later by the LegacyLoadOnly item, not here; it is counted as
          // found so no problem is reported.
          legacyValues.Add( funcStore );
          legacyValuesFound = true;
          return true;
        }
        storage.ApplyLoadedShowfileValue( funcStore.FuncVal, false );
        return true;
      }
      trace.TraceEvent( TraceEventType.Information, 0, "LoadFromMementoData: ({0}) : function {1} does not exist in dictionary.", itemType, funcStore.NameKey );
      return false;
    }

    /// <summary>
    /// Save the current values of the storage functions into a memento.
    /// Mementos store function names and their value, rather than the Showfile storage which they modify.
    /// Called sometime after load, prepare memento data ready to be saved when model is to be saved.
    /// Memento is stored within the project and written out to file.
    /// </summary>
    void IProjectItem.Save( out ProjectItemMemento itemMemento )
    {
      // These items are used only during load, so they write no memento.
      if ( itemType == GenericStorageProjectItemType.LegacyBeforeLoad || itemType == GenericStorageProjectItemType.LegacyLoadOnly )
      {
        itemMemento = null;
        return;
      }
      // Only fully registered storages are written; clear-only and legacy load-only functions are
      // never saved.
      GenericStorageMemento projectMemento = new GenericStorageMemento( saveStorages );

      IProjectItem pi = (IProjectItem)this; itemMemento = new ProjectItemMemento(
        projectMemento,
        pi.Name(),
        pi.FileName(),
        pi.DataMajorVersion(),
        pi.DataMinorVersion(),
        pi.UnsavedData()
      );
      notSavedSinceLoad = false;   // Lets a load detect whether there is new data to apply
    }

    /// <summary>
    /// This clears the unsaved data state of this project item without having written any files ...
    /// Ensure PRIRORA.NetworkTypes.IProjectItem.Save() has already been called, then we know that the data held within this item
    /// object can be assumed to have been stored, it need not know the serialized state of what it contained.
    /// 
    /// The data within the memento protocol buffers may well be out of date compared to this item, but it's assumed to be
    /// in a fit state for this item to synchronize / refresh the items correctly.
    /// </summary>
    void IProjectItem.ClearUnsavedDataFlag()
    {
      unsavedData = false;
    }

    /// <summary>
    /// This returns true if unsaved data is detected in this item, false if all data is stored.
    /// </summary>
    bool IProjectItem.UnsavedData()
    {
      if ( itemType == GenericStorageProjectItemType.LegacyBeforeLoad || itemType == GenericStorageProjectItemType.LegacyLoadOnly )
      {
        return false;
      }
      // Legacy data loaded but not yet written in the current format keeps the project dirty until
      // a Save.
      return ( legacyValuesFound && notSavedSinceLoad ) || unsavedData;
    }

    /// <summary>
    /// Restores all the settings contained within this item's subsystems to their startup defaults, clears any unsaved data state
    /// </summary>
    void IProjectItem.Clear()
    {
      if ( itemType == GenericStorageProjectItemType.LegacyBeforeLoad || itemType == GenericStorageProjectItemType.LegacyLoadOnly )
        return;

      foreach ( ShowfileStorageGenericStorage sfs in clearStorages )
      {
        // Second argument true here, false when values are loaded; the callee's meaning of it is
        // not shown.
        sfs.ApplyLoadedShowfileValue( sfs.GenericFunction.InitValue, true );
      }
      // Resetting to defaults counts as a change that needs saving.
      unsavedData = true;
    }

    /// <summary>
    /// Shut down any workers or anything that should terminate cleanly.
    /// </summary>
    void IProjectItem.SafeShutdown()
    {
    }

    /// <summary>
    /// Waits until all safe shutdown activity is complete. Not used for this project item.
    /// </summary>
    void IProjectItem.WaitForSafeShutdownCompletion()
    {
    }

    /// <summary>
    /// Legacy items are always compatible; otherwise the major version must not be newer than the current one.
    /// </summary>
    bool IProjectItem.CheckValidDataVersion( int major )
    {
      if ( itemType == GenericStorageProjectItemType.LegacyBeforeLoad || itemType == GenericStorageProjectItemType.LegacyLoadOnly )
      {
        return true;
      }
      // Older and equal major versions are accepted; only newer ones are rejected. The minor
      // version is not checked.
      return major <= ((IProjectItem)this).DataMajorVersion();
    }

    /// <summary>
    /// Register a GenericStorage to be saved in memento objects, and saved as part of this project item.
    /// </summary>
    public void RegisterShowfileStorageGenericStorage( ShowfileStorageGenericStorage showfileStorage )
    {
      saveStorages.Add( showfileStorage );
      clearStorages.Add( showfileStorage );
      ownStorages.Add( showfileStorage );
      // Goes into the static list too, so registration must happen before the first load builds
      // the signature dictionary.
      allStorages.Add( showfileStorage );
    }

    /// <summary>
    /// Register a ClearOnly GenericStorage to participate in Clear().
    /// </summary>
    public void RegisterClearOnlyShowfileStorageGenericStorage( ShowfileStorageGenericStorage clearOnlyShowfileStorage )
    {
      clearStorages.Add( clearOnlyShowfileStorage );
    }

    /// <summary>
    /// Register a LegacyLoadOnly GenericStorage item so that it can be loaded from the storage file.
    /// </summary>
    public void RegisterLegacyLoadOnlyShowfileStorageGenericStorage( ShowfileStorageGenericStorage loadOnlyShowfileStorage )
    {
      // Dictionary.Add throws if the same signature is registered twice as legacy load-only.
      legacyLoadOnlyStorages.Add( loadOnlyShowfileStorage.GenericFunction.GenericAssignerFunction.Id.SignatureString(), loadOnlyShowfileStorage );
      allStorages.Add( loadOnlyShowfileStorage );
    }

    public void SetUnsavedData( GenericFunction func, ValueEventArgs ungroupedVal )
    {
      if ( trace.Switch.ShouldTrace( TraceEventType.Verbose ) )
      {
        trace.TraceEvent( TraceEventType.Verbose, 0, "SetUnsavedData called : func={0} val={1}", func, ungroupedVal );
      }
      unsavedData = true; // This IProjectItem doesn't move values between ProjectItems, unlike GenericFunctionProjectSettingsItem, so we know that the modified ShowfileStorage function will be saved
    }
  }
}
