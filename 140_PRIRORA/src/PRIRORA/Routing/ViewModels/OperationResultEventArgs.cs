/*
 * Carries one OperationResult as event data, set once in the constructor and exposed read-only, so
 * a handler receives the outcome the raiser reported.
 */
using System;
using PRIRORA.Routing.Remote;

namespace PRIRORA.Routing.ViewModels
{
  /// <summary>
  /// </summary>
  public class OperationResultEventArgs : EventArgs
  {
    /// <summary>
    /// </summary>
    private readonly OperationResult m_OperationResult;

    /// <summary>
    /// </summary>
    public OperationResultEventArgs(OperationResult operationResult)
    {
      m_OperationResult = operationResult;
    }

    /// <summary>
    /// </summary>
    public OperationResult OperationResult
    {
      get { return m_OperationResult; }
    }
  }
}
