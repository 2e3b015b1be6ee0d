using System;


namespace PRIRORA.TalbeVik.IO
{
    public abstract class MidiController
    {
        private readonly int _index;

        protected MidiController(int connectorNum)
        {
            _index = connectorNum;
        }

        public int Index { get { return _index; } }

        /// <summary>
        /// Raised on the caller's thread. The array is passed by reference, and Length gives how
        /// many bytes are valid.
        /// </summary>
        public void ReceivedMidiData(int daisyChainIndex, int length, byte[] data)
        {
            PublishQueue(new MidiDataEventArgs(data, length, daisyChainIndex));
        }

        public abstract void SendData(byte[] data, int daisyChainIndex = 0);

        public event EventHandler<MidiDataEventArgs> ReceivedData;

        private void PublishQueue(MidiDataEventArgs args)
        {
            // Make a temporary copy of the event to avoid possibility of
            // a race condition if the last subscriber unsubscribes
            // immediately after the null check and before the event is raised.
            EventHandler<MidiDataEventArgs> handler = ReceivedData;

            // Event will be null if there are no subscribers
            if (handler != null)
            {
                // Use the () operator to raise the event.
                handler(this, args);
            }
        }
    }

    public class MidiDataEventArgs : EventArgs
    {
        private readonly byte[] _data;
        private readonly int _length;
        private readonly int _daisyChainIndex;

        public MidiDataEventArgs(byte[] data, int length, int daisyChainIndex=0)
        {
            _length = length;
            _daisyChainIndex = daisyChainIndex;
            _data = data;
        }

        public byte[] Data { get { return _data; } }

        public int Length { get { return _length; } }
        public int DaisyChainIndex { get { return _daisyChainIndex; } }
    }
}
