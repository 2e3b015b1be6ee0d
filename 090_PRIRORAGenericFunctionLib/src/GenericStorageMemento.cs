/*
 * Snapshots the signature and current ungrouped value of each given storage into a serializable
 * list, then lets callers read or replace values by signature or take a copy of the list.
 */
using System;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  [System.Runtime.Serialization.DataContract]
  public class GenericStorageMemento : ProjectMemento
  {
    [System.Runtime.Serialization.DataMember]
    private List<FuncStore> m_funcList;
    public GenericStorageMemento( IEnumerable<ShowfileStorageGenericStorage> storageList )
    {
      m_funcList = new List<FuncStore>();
      foreach ( ShowfileStorageGenericStorage showfileStorageGenericStorage in storageList )
      {
        GenericFunction fun = showfileStorageGenericStorage.GenericFunction;
        m_funcList.Add( new FuncStore { NameKey = fun.GenericAssignerFunction.Id.SignatureString(), FuncVal = fun.CurrentUngroupedValue } );
      }
    }

    public ValueEventArgs GetVal( String key )
    {
      // Linear exact match on the signature; if signatures repeat, the first entry wins.
      FuncStore fStore = m_funcList.Find( delegate ( FuncStore param ) { return param.NameKey == key; } );
      if ( fStore == null )
      {
        return null;
      }
      return fStore.FuncVal;
    }

    public bool SetVal( String key, ValueEventArgs val )
    {
      // Returns false and changes nothing when no entry matches; keys are never added.
      FuncStore fStore = m_funcList.Find( delegate ( FuncStore param ) { return param.NameKey == key; } );
      if ( fStore != null )
      {
        fStore.FuncVal = val;
      }
      return fStore != null;
    }

    /// <summary>
    /// Shallow copy: list changes stay local, but entries are shared.
    /// </summary>
    internal List<FuncStore> DetachFunction { get => new List<FuncStore>( m_funcList ); }
  }
}
