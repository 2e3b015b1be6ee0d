/*
 * Turns generic value input into a typed event: a GenericValueEventArgs has its value cast to T
 * and raised through PageReady, and any other input is dropped.
 */
using System;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace Assigner
{
  internal class AssignerVariableFunction<T> : AssignerFunction
  {
    public event Action<T> PageReady;

    /// <summary>
    /// Input starts valid and output starts as system-function dependent, with no initial display
    /// value.
    /// </summary>
    public AssignerVariableFunction( string name, int regular, AssignerRegularity regularity, int index ) :
      base( name, regularity, regular, index, DisplayAs.Unrecognised, null, InputValidity.Valid_SystemFunctionDependent,
        OutputValidity.Valid_SystemFunctionDependent, DisplayUnits.OneBased, LedColourType.Red, true )
    {
    }

    protected internal override void Input( ValueEventArgs e )
    {
      if ( e is GenericValueEventArgs e1 )
        PageReady?.Invoke( (T)e1.Value );
    }
  }
}
