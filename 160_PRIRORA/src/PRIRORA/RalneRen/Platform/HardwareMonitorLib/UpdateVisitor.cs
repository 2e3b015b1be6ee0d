/*
 * Visitor that refreshes readings: Update is called on each visited hardware item and then,
 * recursively, on its sub-hardware; visits to sensors and parameters do nothing.
 */
namespace PRIRORA.RalneRen.Platform.HardwareMonitorLib
{
	using OpenHardwareMonitor.Hardware;

	public class UpdateVisitor : IVisitor
	{
		public void VisitComputer(IComputer computer)
		{
			computer.Traverse(this);
		}

		public void VisitHardware(IHardware hardware)
		{
			hardware.Update();
			foreach (IHardware subHardware in hardware.SubHardware)
			{ 
				subHardware.Accept(this);
			}
		}

		public void VisitSensor(ISensor sensor) {}
        public void VisitParameter(IParameter parameter) {}
	}
}
