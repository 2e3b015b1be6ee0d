namespace WelveZo {
	/// <summary>
	/// Release details that this assembly's attributes carry (AssemblyInfoAttribute.cs).
	/// </summary>
	static class Release {
		public const string ProductName = "WelveZo";
		public const string Company = "PRIRORA";
		public const string Copyright = "Copyright (c) PRIRORA";
		public const string Version = "1.0.0.0";
#if DEBUG
		public const string ConfigurationName = "Debug";
#else
		public const string ConfigurationName = "Release";
#endif
	}
}
