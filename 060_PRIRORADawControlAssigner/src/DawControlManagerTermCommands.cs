/*
 * Adds a "DAWcontrol" level of terminal commands for inspecting and forcing the DAW protocol on
 * each DAW control MIDI port. The constructor builds the level and adds it to the shared command
 * interpreter, so the commands are available as soon as an instance exists. Each command reads
 * from or writes to the DawControlManager it was given. ShowPort and BodgePort accept only port
 * numbers within the DawControlMidiPort1 range, and ShowAll walks that same range.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl.Assigner
{
    /// <summary>
    /// Defines some terminal commands for diagnosing issues with DAW control.
    /// </summary>
    public class DawControlManagerTermCommands
    {
        private readonly DawControlManager m_DawControlManager;

        // Register the commands in the DAWcontrol CmdLevel on construction.

        /// <summary>
        /// Constructor of the object hierarchy.
        /// </summary>
        /// <param name="manager">DawControlManager instance to use.</param>
        public DawControlManagerTermCommands(DawControlManager manager)
        {
            m_DawControlManager = manager;
            RegisterTermCommands();
        }

        private void RegisterTermCommands()
        {
            CmdLevel dawControlCmdLevel = new CmdLevel("DAWcontrol", "DAW Control diagnostics");
            
            dawControlCmdLevel.AddCmd(new Cmd("ShowAll", "Shows info for all DAW ports", this.DisplayDawPorts));
            dawControlCmdLevel.AddCmd(new Cmd("ShowPort", "Shows status info for a given IpMidi port", this.ShowDawPort,
                new Argument[] {new MandatoryArgument("portNumber", "1-based MIDI port number")}));
            dawControlCmdLevel.AddCmd(new Cmd("BodgePort", "Bodges DAW type for a given IpMidi port", this.BodgeDawPort,
                new Argument[] {new MandatoryArgument("portNumber", "1-based MIDI port number"),
                                new MandatoryArgument("DawType", "Daw Type"),}));

            // The level is added to the Interp singleton, so the commands are reached from the
            // single shared terminal rather than through this object.
            Singleton<Interp>.Instance.AddCmd(dawControlCmdLevel);
        }

        private void ShowDawPort(UserArgumentValues argumentValues)
        {
            argumentValues.GetInt32ValueForArgument("portNumber", out int portNumber);

            // The check must come before any manager call, because GetDawPortType indexes a
            // dictionary that only holds keys for the DawControlMidiPort1 ports and would throw
            // for any other number.
            if (portNumber < AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1) || portNumber > AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1))
            {
                Console.WriteLine($"Invalid MIDI port number {portNumber}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1)}..{AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1)}.");
                return;
            }

            DawType dawType = m_DawControlManager.GetDawPortType(portNumber);
            Console.WriteLine($"Port {portNumber} currently set to protocol {dawType.ToDescription()} [{(m_DawControlManager.GetIsMasterPort(portNumber) ? "Master" : "Extender")}].");
        }

        private void BodgeDawPort(UserArgumentValues argumentValues)
        {
            argumentValues.GetInt32ValueForArgument("portNumber", out int portNumber);

            if (portNumber < AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1) || portNumber > AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1))
            {
                Console.WriteLine($"Invalid MIDI port number {portNumber}, valid range is {AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1)}..{AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1)}.");
                return;
            }

            // The change is applied only when the DawType argument parses. SetPortDawType then
            // uses its default handshaking and does nothing if the port already has that type.
            // Otherwise it disposes the port's old interface, and choosing NoDaw resets the port
            // instead of configuring it.
            if (argumentValues.GetEnumValueForArgument("DawType", out DawType dawType))
            {
                m_DawControlManager.SetPortDawType(portNumber, dawType);
            }
        }

        private void DisplayDawPorts()
        {
            // Both bounds are included, so every port that the manager constructor set up is
            // listed.
            for (int portNumber = AssignerRegularityHelper.Min(AssignerRegularity.DawControlMidiPort1); portNumber <= AssignerRegularityHelper.Max(AssignerRegularity.DawControlMidiPort1); ++portNumber)
            {
                DawType dawType = m_DawControlManager.GetDawPortType(portNumber);
                // NoDaw ports get an empty label, because master and extender roles only matter
                // once a protocol is set.
                string masterOrSlave = dawType == DawType.NoDaw ? "" : m_DawControlManager.GetIsMasterPort(portNumber) ? "Master" : "Extender";

                Console.WriteLine($"Port {portNumber} currently using protocol {dawType.ToDescription()} {masterOrSlave}");
            }
        }
    }
}
