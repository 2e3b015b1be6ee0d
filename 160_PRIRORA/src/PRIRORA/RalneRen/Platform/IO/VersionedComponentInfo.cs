namespace PRIRORA.RalneRen.Platform.IO
{
	/// <summary>
	/// What a firmware version row is built from: the device, where its card sits and the version it runs.
	/// </summary>
	public class VersionedComponentInfo
	{
		public string DeviceName { get; set; }
		public int CurrentVersion { get; set; }
		public bool IsLocal { get; set; }
		public int Connector { get; set; }
		public int DaisyChainIndex { get; set; }
	}
}
