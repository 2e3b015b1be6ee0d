/*
 * Declares one method for a receiver that shows user messages.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public interface IUserMessageDisplay
    {
        void DisplayUserMessage(MsgEventArgs m);
    }
}
