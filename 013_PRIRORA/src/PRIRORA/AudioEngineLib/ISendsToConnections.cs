
/*
 * Sends a TxMessage. overridePublished is false when the caller omits it.
 */
namespace PRIRORA.AudioEngineLib
{
  public interface ISendsToConnections
  {
    void SendMessage(TxMessage txMessage, bool overridePublished = false);
  }
}
