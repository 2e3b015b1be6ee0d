/*
 * Collects the sensors in an OpenHardwareMonitor computer tree that match optional name, sensor
 * type and hardware type filters, where a null filter matches anything. VisitComputer and
 * VisitHardware only recurse through Traverse, and VisitSensor appends each match to Found, which
 * keeps growing across visits because nothing here clears it.
 */
using OpenHardwareMonitor.Hardware;
using System.Collections.Generic;

namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib {
    public class FindSensorsVisitor : IVisitor {
        private string m_name = null;
        private HardwareType? m_hardwareType = null;
        private SensorType? m_sensorType = null;
        private List<ISensor> m_found;

        public FindSensorsVisitor(string name = null, SensorType? sensorType = null,
            HardwareType? hardwareType = null) {
                Name = name;
                SensorType = sensorType;
                HardwareType = hardwareType;

                Found = new List<ISensor>();
        }

        public string Name { private get { return m_name; } set { m_name = value; } }
        public HardwareType? HardwareType { private get { return m_hardwareType; } set { m_hardwareType = value; } }
        public SensorType? SensorType { private get { return m_sensorType; } set { m_sensorType = value; } }
        public List<ISensor> Found { get { return m_found; } private set { m_found = value; } }

        public void VisitComputer(IComputer computer) {
            computer.Traverse(this);
        }

        public void VisitHardware(IHardware hardware) {
            hardware.Traverse(this);
        }

        public void VisitSensor(ISensor sensor) {
            // Each check skips a sensor only when its filter is set and differs; with Name "Fan1"
            // and both types null, every sensor named Fan1 is kept.
            if (Name != sensor.Name && Name != null) {
                return;
            }

            if (SensorType != sensor.SensorType && SensorType != null) {
                return;
            }

            if (HardwareType != sensor.Hardware.HardwareType && HardwareType != null) {
                return;
            }

            Found.Add(sensor);
        }

        /// <summary>
        /// Parameters are ignored, so they never reach Found.
        /// </summary>
        public void VisitParameter(IParameter parameter) { }
    }
}
