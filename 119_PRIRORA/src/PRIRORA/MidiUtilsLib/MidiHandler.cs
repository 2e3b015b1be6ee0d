/*
 * Joins one outgoing port with one installable interface. Single messages and whole sequences go
 * out through the port. Received bytes pass to a receiver built for the current interface.
 * Installing an interface sets up a two-way link: the handler holds the interface, the interface
 * points back at the handler, and a fresh receiver is made for it. Received bytes enter through
 * the virtual RxSingleMessage and reach that receiver only while one exists.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib
{
    public class MidiHandler
    {
        /// <summary>
        /// Null while no interface is installed; _midiReceiver is assigned alongside it and is null
        /// at the same times.
        /// </summary>
        private IMidiInterface _midiInterface;
        private MidiReceiver _midiReceiver;
        private readonly IMidiPort _midiPort;

        public MidiHandler(IMidiPort midiPort)
        {
            _midiPort = midiPort;
        }

        public IMidiPort MidiPort { get { return _midiPort; } }

        public event EventHandler MidiInterfaceInstalledChanged;

        private IMidiInterface MidiInterface
        {
            get
            {
                return _midiInterface;
            }
            set
            {
                _midiInterface = value;
                // Copying the delegate to a local first means a subscriber removed between the
                // null check and the call can't leave a null delegate to invoke. The event fires
                // on every assignment, even when the value is unchanged.
                var midiInterfaceInstalledChanged = MidiInterfaceInstalledChanged;
                if (midiInterfaceInstalledChanged != null)
                    midiInterfaceInstalledChanged(this, EventArgs.Empty);
            }
        }

        public bool MidiInterfaceInstalled { get { return _midiInterface != null; } }

        public void InstallMidiInterface(IMidiInterface midiInterface)

        {
            //remove old midi interface
            var oldMidiInterface = MidiInterface;
            // The old interface is unlinked only if it still points back here, so one since handed
            // to another handler keeps that link.
            if (oldMidiInterface != null && oldMidiInterface.MidiHandler == this)
            {
                oldMidiInterface.MidiHandler = null;
            }

            // Assigning the property raises MidiInterfaceInstalledChanged now, before the
            // back-reference and the receiver below are updated.
            MidiInterface = midiInterface;
            if (midiInterface != null)
            {
                midiInterface.MidiHandler = this;
                _midiReceiver = new MidiReceiver(midiInterface);
            }

            else
                _midiReceiver = null;

        }


        public void TxMsg(byte[] msg, int msDelayAfterSend = 0)
        {
            MidiPort.TxMsg(msg, msDelayAfterSend);
        }

        public void TxMidiSequence(MidiSequence midiSequence)
        {
            if (midiSequence == null)
            {
                return;
            }

            IReadOnlyList<MidiMessage> msgs = midiSequence.MidiMessages;
            int count = msgs.Count;
            List<byte> bytes = new List<byte>(12); // should only need three bytes for midi  but 12 is safer if you add transport messages
            // Bytes are buffered and sent in batches: a batch goes out at the last message or at a
            // delay marker, whose duration sets the wait after sending. For [NoteOn, Delay(50),
            // NoteOff] the NoteOn bytes go with a 50 ms wait, then the NoteOff bytes with none. A
            // delay with nothing buffered sends an empty array, and an empty sequence sends
            // nothing.
            for (int i = 0; i < count; i++)
            {
                MidiMessage midiMsg = msgs[i];

                // Check for Delay 
                int delayAfterTx = 0;
                if (midiMsg.MessageId == MidiMsgId.PriroraTxDelay)
                {
                    PriroraMidiTxDelayMessage delayMsg = midiMsg as PriroraMidiTxDelayMessage;
                    if (delayMsg != null)
                    {
                        delayAfterTx = delayMsg.DelayDuration;
                    }
                    else
                    {
                        PriroraAssert.Assert(false,
                            "MidiHandler.TxMidiSequence got PriroraTxDelay but message isn't an PriroraMidiTxDelayMessage: " +
                            midiMsg.GetType());
                    }
                }
                else
                {
                    bytes.AddRange(midiMsg.ToBinary());
                }

                // should only have delay as last.
                bool lastItem = i == (count - 1);
                if (lastItem || delayAfterTx != 0)
                {
                    TxMsg(bytes.ToArray(), delayAfterTx);
                    if (!lastItem)
                    {
                        bytes.Clear();
                    }
                }
            }
        }

        protected void DoRx(byte[] message)
        {
            // Read once into a local so a concurrent InstallMidiInterface can't null it between
            // the check and the call.
            MidiReceiver midiReceiver = _midiReceiver;
            if (midiReceiver != null)
                midiReceiver.RxSingleMessage(message);
        }

        public virtual void RxSingleMessage(byte[] message)
        {
            DoRx(message);
        }



        public void Retransmit(byte[] data)
        {
            // not everything has a holder 
            var midiInterface = _midiInterface;
            if (midiInterface != null) midiInterface.ReceiveRetransmit(data);
        }

        /// <summary>
        /// Prints one line for the interface and one for the receiver, each prefixed with preamble.
        /// </summary>
        public virtual void Show(string preamble)
        {
            if (_midiInterface != null)
            {
                Console.WriteLine(String.Format("{0}Midi Interface: {1}", preamble, _midiInterface));
            }
            else
            {
                Console.WriteLine(preamble + "Midi Interface is NULL.");
            }

            if (_midiReceiver != null)
            {
                Console.WriteLine(String.Format("{0}Midi Receiver: {1}", preamble, _midiReceiver));
            }
            else
            {
                Console.WriteLine(preamble + "Midi Receiver is NULL.");
            }
        }
    }
}
