using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
  // This class is abstract so it cannot be created directly.
  public abstract class FileStorageGenericStorage : StorageGenericStorage
  {
    /// <summary>
    /// Set by MarkAsRequiringSave and cleared by the save worker under saveLock; PrepareForShutdown
    /// waits until no storage has it set.
    /// </summary>
    private bool requiresSave;

    protected abstract FileStorage GetFileStorage();

    protected FileStorageGenericStorage( GenericFunction genericFunction ) : base( genericFunction )
    { }

    public void ForceLoad()
    {
      // Loads only this storage's entry from the file, and does not set initialLoadDone, since
      // that is set only by a bulk load.
      GetFileStorage().LoadValuesFromFile( this );
    }

    // this specialisation of StoreEvent handles the (generic) case of a function which needs to be saved when its value changes
    public override void StoreEvent( ValueEventArgs ungroupedVal, FunctionNewValueOrigin valueOrigin )
    {
      // Only marks and restarts the delayed save; the value written later is whatever
      // CurrentUngroupedValue holds when the timer fires.
      GetFileStorage().MarkAsRequiringSave( this );
    }

    [DataContract]
    private class UnresolvedTypeValueEventArgs : ValueEventArgs
    {
      public UnresolvedTypeValueEventArgs()
      {
        // nothing to do
      }
    }

    private class FileStorageDataContractResolver : DataContractResolver
    {
      private readonly SeverityTraceSource trace;

      public FileStorageDataContractResolver( SeverityTraceSource trace )
      {
        this.trace = trace;
      }

      public override Type ResolveName( string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver )
      {
        // Passing null as the inner resolver makes the known-type resolver do its own lookup
        // without calling back into this one.
        Type type = knownTypeResolver.ResolveName( typeName, typeNamespace, declaredType, null );

        // if the type can't be resolved and its name contains ValueEventArgs then allow an instance of a standard type to be created and it will be filtered out later
        // It is not possible to filter here because this is called in a deeply nested low level
        if ( ( type == null ) && typeName.Contains( "ValueEventArgs" ) )
        {
          trace.TraceEvent( TraceEventType.Warning, 0, "FileStorageDataContractResolver replacing type {0} with UnresolvedTypeValueEventArgs", typeName );
          type = typeof( UnresolvedTypeValueEventArgs );
        }

        return type;
      }

      public override bool TryResolveType( Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace )
      {
        // Writing is left to the known-type resolver, so the substitute type only affects reading.
        return knownTypeResolver.TryResolveType( type, declaredType, null, out typeName, out typeNamespace );
      }
    }

    protected class FileStorage : IDisposable
    {
      private readonly SeverityTraceSource trace;
      // This is used only for auto-save, and there is only one instance of FileStorage for safety reasons. 
      private const int SaveDelayMilliseconds = 5000;
      private System.Threading.Timer saveTimer;

      private readonly List<FileStorageGenericStorage> storages = new List<FileStorageGenericStorage>();
      private readonly String fileName;
      private bool initialLoadDone;
      private bool shuttingDown;
      private bool saveStopped;
      private bool disposed;
      private readonly object saveLock = new object();

      public FileStorage( SeverityTraceSource trace, String fileName )
      {
        this.trace = trace;
        this.fileName = fileName;
        // Unsubscribed only in Dispose; until then the shutdown handler keeps this object
        // reachable.
        LifetimeManagement.OnBeginShutDown += OnBeginShutDown;
      }

      // Adds the FileStorageGenericStorage to the list of FileStorageGenericStorage objects to be stored. It must belong to this object's network.
      public void Add( FileStorageGenericStorage fsgs )
      {
        PriroraAssert.Assert( fsgs != null );
        if ( fsgs != null )
        {
          storages.Add( fsgs );
        }
      }

      // marks a FileStorageGenericStorage object as requiring saving, and starts a timer if appropriate to save it
      public void MarkAsRequiringSave( FileStorageGenericStorage fsgs )
      {
        PriroraAssert.Assert( fsgs != null );
        // Changes made before the first bulk load are not marked, so values applied by that load
        // do not start a save.
        if ( ( initialLoadDone ) && !shuttingDown )
        {
          if ( fsgs != null )
          {
            fsgs.requiresSave = true;
          }
          StartSaveTimer();
        }
      }

      public void PrepareForShutdown()
      {
        shuttingDown = true;

        // Polls every 100 ms for at most 15000 ms, which is 150 tries, before giving up and
        // reporting the unsaved functions.
        var time = 0;
        // Give any working storage 15s to finish (and notice no more modifications will be done)
        while ( !saveStopped && time < 15000 )
        {
          lock ( saveLock )
          {
            // set the flag if all needing change saving has now been consumed
            if ( !storages.Any( f => f.requiresSave ) )
            {
              // Once set, any save worker that runs later skips writing, so marks left after this
              // point are not saved.
              saveStopped = true;
            }
          }

          // if not then wait 0.1 second and try again (doing it outside the lock) ...
          if ( !saveStopped )
          {
            Thread.Sleep( 100 ); // pause this thread until changes should have finished
            time += 100;
          }
        }

        // if there's still new data to save then report as much
        foreach ( FileStorageGenericStorage gs in storages.Where( f => f.requiresSave ) )
        {
          trace.TraceEvent( TraceEventType.Error, 0, "FileStorageGenericStorage failed to save \"{0}\" before shutting down", gs.GenericFunction.GenericAssignerFunction.Id.SignatureString() );
        }
      }

      // Registered with the application's LifetimeManagement instance OnBeginShutDown() event. This triggers a top-level save of what has changed.
      private void OnBeginShutDown( object sender, EventArgs e )
      {
        // The shutdown wait runs on a worker task, and progress 100 is reported only if
        // PrepareForShutdown returns without an exception.
        var progressCallback = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter( 1 );
        Task.Run( () =>
        {
          // Rethrows only when unhandled exceptions are configured to end the process; otherwise
          // the failure is just traced.
          try { ThreadManager.AddAndSetDebugName( "FileStorageGenericStorage.PrepareForShutdown" ); PrepareForShutdown(); LifetimeManagement.OnBeginShutDownProgressCombiner.UpdateProgress( progressCallback, 100 ); } catch ( Exception ex ) { trace.TraceEvent( TraceEventType.Error, 0, "PrepareForShutdown: Exception: {0}", ex ); if ( ProcessUtil.UnhandledExceptionsTerminateProcess ) { throw; } } finally { ThreadManager.ClearDebugName(); }
        } );
      }

      // Loads the values of all FileStorageGenericStorage objects from the file into those objects on the network.
      // If the genericStorageToLoad parameter is non-null then only that instance will be loaded, otherwise all registered instances will be loaded.
      public void LoadValuesFromFile( FileStorageGenericStorage genericStorageToLoad = null )
      {
        PriroraAssert.Assert( fileName != null, "The filename for FileStorageGenericStorage must be set before the first load from the file." );

        bool load = false;
        List<FuncStore> list = new List<FuncStore>();
        try
        {
          if ( File.Exists( fileName ) )
          {
            using ( Stream stream = File.Open( fileName, FileMode.Open, FileAccess.Read, FileShare.Read ) )
            {
              DataContractSerializerSettings settings = new DataContractSerializerSettings();
              settings.DataContractResolver = new FileStorageDataContractResolver( trace );
              // The resolver turns unknown ValueEventArgs types into UnresolvedTypeValueEventArgs,
              // so one value from a type that no longer exists does not discard the whole file.
              list = (List<FuncStore>)new DataContractSerializer( typeof( List<FuncStore> ), settings ).ReadObject( stream );
            }
            // Stays false when the file is missing or unreadable, so the apply loop below is
            // skipped and the current values are kept.
            load = true;
          }
        }
        catch ( Exception e )
        {
          trace.TraceEvent( TraceEventType.Error, 0, "Could not load values from file with: {0}", e );
          // Only XML or serialization faults delete the file; IO errors leave it for a later load.
          if ( ( e is XmlException ) || ( e is SerializationException ) )
          {
            trace.TraceEvent( TraceEventType.Critical, 0, "Storage file '{0}' has been detected as corrupted. Deleting.", fileName );
            // After deletion a bulk load finds no file and schedules a save of the current values,
            // which recreates it.
            File.Delete( fileName );
          }
        }

        // it was a bulk load if the list of storage properties to be loaded is null
        bool bulkLoad = ( genericStorageToLoad == null );

        // cycle through all of deserialised property value functions
        if ( load )
        {
          try
          {
            foreach ( FuncStore funcStore in list )
            {
              // if we are loading a list of storage objects then find the storage object which wants to load this deserialised property value function
              FileStorageGenericStorage fsgs;
              if ( bulkLoad )
              {
                // Matching is ordinal on the signature string; entries with no registered storage
                // are ignored.
                fsgs = storages.Find( delegate ( FileStorageGenericStorage param ) { return param.GenericFunction.GenericAssignerFunction.Id.SignatureString().Equals( funcStore.NameKey, StringComparison.Ordinal ); } );
              }
              // if we are loading a particular storage object then is it the one wanting this deserialised property value function ?
              // Otherwise, ignore this deserialised property value function
              else
              {
                fsgs = genericStorageToLoad.GenericFunction.GenericAssignerFunction.Id.SignatureString().Equals( funcStore.NameKey, StringComparison.Ordinal ) ? genericStorageToLoad : null;
              }

              // deliver the deserialised value to the found storage object
              if ( fsgs != null )
              {
                ValueEventArgs value = funcStore.FuncVal;

                // An exact type check; these entries keep the current value and are only traced.
                if ( value.GetType() == typeof( UnresolvedTypeValueEventArgs ) )
                {
                  trace.TraceEvent( TraceEventType.Error, 0, "Failed to load value for function {0} as it's an unknown type", funcStore.NameKey );
                }
                else
                {
                  // Loading is raised around the apply so the storage can tell this value came
                  // from the file and not from a user change.
                  fsgs.Loading = true;
                  fsgs.GenericFunction.SetUngroupedValue( value, false, FunctionNewValueOrigin.Unknown );
                  fsgs.Loading = false;
                }
              }
            }
          }
          catch ( Exception e )
          {
            // An exception here stops the remaining entries, but the bulk-load bookkeeping below
            // still runs.
            trace.TraceEvent( TraceEventType.Error, 0, "Could not set values with: {0}", e );
          }
        }

        // If this was a complete load of everything then 
        // 1. Mark that the first attempt to load from the file has been done
        // 2. If there isn't a file to load indicate to put the default values into the file
        if ( bulkLoad )
        {
          // Set even when the read failed, so later changes start being saved.
          initialLoadDone = true;

          if ( !File.Exists( fileName ) )
          {
            trace.TraceEvent( TraceEventType.Information, 0, "Storage file '{0}' not detected. Creating.", fileName );
            // Called directly, not through MarkAsRequiringSave, so the file is created even though
            // no storage has a mark.
            StartSaveTimer();
          }
        }
      }

      // Called when the save timer expires; runs the save of the generic storages to file on a worker task.
      public void SaveValuesToFile( object state = null )
      {
        // Timer callbacks must not block, so the write runs as a separate task.
        Task.Run( SaveValuesToFileWorker );
      }

      private void StartSaveTimer()
      {
        if ( saveTimer == null )
        {
          // One-shot timer (period Infinite); Change re-arms it, so every later call pushes the
          // save back by the full delay.
          saveTimer = new System.Threading.Timer( SaveValuesToFile, null, SaveDelayMilliseconds, Timeout.Infinite );    // Only saves if the timer is allowed to expire
        }
        else
        {
          saveTimer.Change( SaveDelayMilliseconds, Timeout.Infinite );     // Only saves if the timer is allowed to expire
        }
      }

      public void Dispose()
      {
        // Take it out of the garbage collector queue.
        Dispose( true );
        GC.SuppressFinalize( this );
      }

      protected virtual void Dispose( bool canDisposeManagedObjects )
      {
        if ( canDisposeManagedObjects && !disposed )
        {
          saveTimer?.Dispose();
          saveTimer = null;
          LifetimeManagement.OnBeginShutDown -= OnBeginShutDown;
          disposed = true;
        }
      }

      private void SaveValuesToFileWorker()
      {
        try
        {
          ThreadManager.AddAndSetDebugName( "SaveValuesToFile" );
          PriroraAssert.Assert( fileName != null, "FileStorageGenericStorage: The file must be loaded, and a filename provided, before attempting to save the file" );

          // Shares saveLock with PrepareForShutdown so the shutdown check cannot see cleared marks
          // while a write is still in progress.
          lock ( saveLock )
          {
            // Don't save if the signal is sent that the application shut down is occurring
            if ( !saveStopped )
            {
              // clear all the change marks
              foreach ( FileStorageGenericStorage fsgs in storages )
              {
                // Marks are cleared before the values are read, so a change that happens during
                // the write sets its mark again and gets saved.
                fsgs.requiresSave = false;
              }

              // build the list of functions to save
              var nameInstanceList = storages.Select( f => new FuncStore()
              {
                NameKey = f.GenericFunction.GenericAssignerFunction.Id.SignatureString(),
                FuncVal = f.GenericFunction.CurrentUngroupedValue
              } ).ToList();

              // save the list of functions to file
              try
              {
                // FileMode.Create truncates the existing file, so a write that fails part way
                // leaves a partial file that the next load would treat as corrupt and delete.
                using ( Stream stream = File.Open( fileName, FileMode.Create, FileAccess.Write, FileShare.None ) )
                {
                  new DataContractSerializer( typeof( List<FuncStore> ) ).WriteObject( stream, nameInstanceList );
                }
              }
              catch ( Exception e )
              {
                trace.TraceEvent( TraceEventType.Error, 0, "Could not save values to file with: {0}", e );

                // Set another timer in case the cause of the failure is intermittent
                StartSaveTimer();
              }
            }
          }
        }
        catch ( Exception e )
        {
          trace.TraceEvent( TraceEventType.Error, 0, "SaveValuesToFile: {0}", e );
          if ( ProcessUtil.UnhandledExceptionsTerminateProcess ) { throw; }
        }
        finally
        {
          ThreadManager.ClearDebugName();
        }
      }
    }
  }
}
