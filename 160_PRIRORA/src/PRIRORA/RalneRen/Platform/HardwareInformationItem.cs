namespace PRIRORA.RalneRen.Platform
{
	/// <summary>
	/// One named hardware detail collected by <see cref="HardwareInformation"/>.
	/// </summary>
	public class HardwareInformationItem
	{
		public HardwareInformationItem(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public string Value { get; set; }

		/// <summary>
		/// One CSV row: "name,value," followed by a newline.
		/// </summary>
		public string GetCsv()
		{
			return Name + "," + Value + ",\n";
		}

		public override string ToString()
		{
			return Name + ": " + Value;
		}
	}
}
